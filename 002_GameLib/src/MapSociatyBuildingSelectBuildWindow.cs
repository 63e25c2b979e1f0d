/*
 * Host window for MapBuildingInfoPanel. OnStart reads the map view and target tile from the window
 * manager's start arguments. It then hands the tile to the panel's RefreshPanel, which loads and
 * shows the guild's buildings.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;
using HonorFore.GUI.AorUI;
using BattleSystem;
using HonorCore.Misc;
using Erl = HonorCore.Net;
using HonorCore.Net;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
	class MapSociatyBuildingSelectBuildWindow:AorWindowBase
	{
		AorButton closeBtn;
		AorText titleText;

		MapBuildingInfoPanel infoPanel;
        TileMapData45R dataTile;

		MapTileView mapview;

        public override void OnAwake()
        {
            base.OnAwake();
            var trans = transform;
            titleText = trans.Find("InfoPanel/Background/Top/Txt_Title").GetComponent<AorText>();
			infoPanel = trans.Find("InfoPanel").GetComponent<MapBuildingInfoPanel>();
        }


		void CloseClick()
		{
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapSociatyBuildingSelectBuildWindow);
		}

        protected override void OnStart()
        {
            base.OnStart();
			// Expects at least two start arguments, the map view at index 0 and the tile at index
			// 1. The as-casts give null for a value of another type.
			object[] objs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapSociatyBuildingSelectBuildWindow);
			mapview = objs[0] as MapTileView;
			dataTile = objs[1] as TileMapData45R;

			titleText.text = Lang.get("MapInfoType_Name_10");
			infoPanel.RefreshPanel(dataTile, null);
        }


		/// <summary>
		/// Opens the build-and-move view with the stored map view, then closes this window.
		/// </summary>
		void SureClick(MapBuildingConfig config)
		{
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapBuildAndMoveView,ELoadType.Async, mapview, Lang.get("BuildingUpgrade_Build")
				, new CallBack<object[]>(MapBuildingModel.Instance.BuildMapBuilding), config, null);
			CloseClick();

		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
	}

}
