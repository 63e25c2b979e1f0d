/*
 * Window that lists the player's own queued entries and other members' helpable entries in two
 * scroll lists. The lists are rebuilt from SociatySupportModel on start and on every
 * SociatySupportDataChanged. The all-speed button delegates to OnOneKeySpeed, whose own
 * data-changed event then refreshes this window. The subscription is made in OnStart and removed
 * in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UObject = UnityEngine.Object;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorFore.GUI.AorUI.layout;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// 列出当前所有和自己相关的队列，这些队列需要自己帮助或者需要其他好友帮助加速
    /// </summary>
    public class SociatySupportPandectWindow : AorWindowBase
    {
        private AorButton mCloseBtn;
        private AorButton mAllSpeedBtn;
        private MyScrollList mInfoScrollList1;
        private MyScrollList mInfoScrollList2;
        private int mCurrentSelectType = 2;//1:建筑 2:训练 3:研究院 4:孵化 5:打造
        private bool mIsInit = false;

        /// <summary>
        /// 显示公会帮助数据 
        /// </summary>
        private List<SociatySupportMyselfItemData> mShowItemDataMyself = new List<SociatySupportMyselfItemData>();
        /// <summary>
        /// 显示自己和其他成员的公会帮助数据
        /// </summary>
        private List<SociatySupportOtherItemData> mShowItemDataOther = new List<SociatySupportOtherItemData>();

        public override void OnAwake()
        {
            base.OnAwake();
            mCloseBtn = transform.Find("root/Background/closeBtn/close").GetComponent<AorButton>();
            mAllSpeedBtn = transform.Find("root/AllSpeedBtn").GetComponent<AorButton>();
            mInfoScrollList1 = transform.Find("root/AskInfoPanel1/ScrollRect").GetComponent<MyScrollList>();
            mInfoScrollList2 = transform.Find("root/AskInfoPanel2/ScrollRect").GetComponent<MyScrollList>();
        }

        protected override void OnStart()
        {
            base.OnStart();
            mCloseBtn.onClick.AddListener(OnCloseBtn);
            mAllSpeedBtn.onClick.AddListener(OnAllSpeedBtn);
            RefreshView();

            Main.Inst.GlobalEvent.AddEvent(eNameUI.SociatySupportDataChanged, RefreshViewEvent);
        }

        private void RefreshViewEvent(params object[] _Args)
        {
            RefreshView();
        }

        /// <summary>
        /// Copies the model's values into new lists on each call. The row callbacks index these
        /// fields, so the fields must be replaced before the scroll lists are refreshed. If both
        /// lists are empty, mIsInit stays false, so a later call runs the StartUpdataDragInfo path
        /// again. For example, opening with 0 and 0 entries and then receiving 2 others sets up the
        /// lists with counts 0 and 2.
        /// </summary>
        private void RefreshView()
        {
            mShowItemDataMyself = new List<SociatySupportMyselfItemData>(SociatySupportModel.Inst.MySelfSupportDatas.Values);
            mShowItemDataOther = new List<SociatySupportOtherItemData>(SociatySupportModel.Inst.OtherSupportDatas.Values);
            if (mIsInit)
            {
                mInfoScrollList1.RefreshAllShowItem(mShowItemDataMyself.Count);
                mInfoScrollList2.RefreshAllShowItem(mShowItemDataOther.Count);
                return;
            }
            if (mShowItemDataMyself.Count > 0 || mShowItemDataOther.Count > 0)
            {
                mIsInit = true;
            }
            mInfoScrollList1.StartUpdataDragInfo(mShowItemDataMyself.Count, (_Transform, _Index) =>
            {
                SociatySupportMyselfItem item = _Transform.GetComponent<SociatySupportMyselfItem>();
                item.Init(mShowItemDataMyself[_Index]);
            });
            mInfoScrollList2.StartUpdataDragInfo(mShowItemDataOther.Count, (_Transform, _Index) =>
            {
                SociatySupportOtherItem item = _Transform.GetComponent<SociatySupportOtherItem>();
                item.Init(mShowItemDataOther[_Index]);
            });
        }

        private void OnCloseBtn()
        {
            // Closing also asks for a guild red-point update.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatySupportWindow);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Union_Basic);
        }

        private void OnAllSpeedBtn()
        {
            SociatySupportModel.Inst.OnOneKeySpeed();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SociatySupportDataChanged, RefreshViewEvent);
        }
    }
}
