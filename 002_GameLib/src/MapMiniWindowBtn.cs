/*
 * Controls three buttons of the mini map panel: two of them toggle display flags held on the
 * shared DetailMapMiniModel singleton, one for influence and one for resources, and the third
 * opens the world map window. OnAwake looks the buttons up by child name, and Start first syncs
 * their visuals to the model and only then attaches the click handlers. Each toggle flips its flag
 * and calls SetBtnState, which shows either the Select or the UnSelect child of each toggle button
 * to match.
 */
using UnityEngine;

using UnityEngine.UI;
using HonorFore.App;
using HonorFore.Loader;
using HonorCore.Misc;
using UnityEngine.Events;
using HonorCore.Net;
using HonorFore.GUI.AorUI;
using HonorCore.Enent;
using HonorFore.Asset;

namespace GameLib
{
    class MapMiniWindowBtn : MonoSwitch
    {
        private AorButton mInfluenceBtn;
        private AorButton mResourceBtn;
        private AorButton mWorldBtn;
        private Transform mTran;
        public override void OnAwake()
        {
            base.OnAwake();
            this.mTran = this.transform;
            mInfluenceBtn = UIUtils.GetChild<AorButton>(mTran, "InfluenceBtn", true);
            mResourceBtn = UIUtils.GetChild<AorButton>(mTran, "ResourceBtn", true);
            mWorldBtn = UIUtils.GetChild<AorButton>(mTran, "WorldBtn", true);
            
        }

        void Start()
        {
            SetBtnState();
            InitBtnHandle();
        }

        void InitBtnHandle()
        {
            UIUtils.JustAddOneButtonEvent(mInfluenceBtn, InfluenceBtnHandle);
            UIUtils.JustAddOneButtonEvent(mResourceBtn, ResourceBtnHandle);
            UIUtils.JustAddOneButtonEvent(mWorldBtn, WorldBtnHandle);

        }

        void InfluenceBtnHandle()
        {
            DetailMapMiniModel.Instance.IsShowInfluence = !DetailMapMiniModel.Instance.IsShowInfluence;
            SetBtnState();
        }

        void ResourceBtnHandle()
        {
            DetailMapMiniModel.Instance.IsShowRes = !DetailMapMiniModel.Instance.IsShowRes;
            SetBtnState();
        }

        void WorldBtnHandle()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapWorldWindow, ELoadType.Default);
        }

        void SetBtnState()
        {
            // Each toggle button needs children named Select and UnSelect, and exactly one of the
            // pair is active to mirror its model flag; for example, IsShowRes true shows Select
            // and hides UnSelect on the resource button.
            mInfluenceBtn.transform.Find("Select").gameObject.SetActive(DetailMapMiniModel.Instance.IsShowInfluence);
            mResourceBtn.transform.Find("Select").gameObject.SetActive(DetailMapMiniModel.Instance.IsShowRes);

            mInfluenceBtn.transform.Find("UnSelect").gameObject.SetActive(!DetailMapMiniModel.Instance.IsShowInfluence);
            mResourceBtn.transform.Find("UnSelect").gameObject.SetActive(!DetailMapMiniModel.Instance.IsShowRes);
        }
    }
}
