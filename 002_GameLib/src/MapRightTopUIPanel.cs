/*
 * Wires the button found under the child miniMapBtn. A click first calls GetSociatyInfluenceColor
 * on SociatySystemNet, and only inside that callback opens the detail mini-map window for the map
 * view's current logic U/V tile.
 */
using HonorCore.Misc;
using UnityEngine;
using HonorFore.Loader;
using UnityEngine.UI;
using HonorCore.Enent;

namespace GameLib
{
    using HonorCore.Net;
    using HonorFore.App;
using HonorFore.Asset;

    class MapRightTopUIPanel : MonoSwitch
    {
        MapTileView mapView;

        MapViewController mMapViewController;

        private AorButton mapMiniBtn;
        private bool isPackUI = false;

        Transform mTran;
        public override void OnAwake()
        {
            base.OnAwake();
            this.mTran = this.transform;
           mapMiniBtn = this.mTran.Find("miniMapBtn").GetComponent<AorButton>();
            mapMiniBtn.onClick.AddListener(OnClickMapMiniBtn);
        }

        void OnClickMapMiniBtn()
        {
            GameNetBase.getNet<SociatySystemNet>().GetSociatyInfluenceColor(delegate ()
             {
                 ShowWindowManager.Instance.OpenUI(Def.eWindowType.DetailMiniMapWindow, ELoadType.Default, new Vector2(mapView.logicIndexU, mapView.logicIndexV));
            });

        }

        /// <summary>
        /// Must run before the first click, because the click callback reads mapView.
        /// </summary>
        public void Initialization(MapTileView mapView, MapViewController _mapViewController)
        {
            this.mapView = mapView;
            mMapViewController = _mapViewController;
        }
    }
}
