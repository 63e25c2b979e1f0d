/*
 * Popup listing the rewards for one dragon-hole entry and letting the player claim them. OnStart
 * takes the MagicDragonHoleData from the start arguments, converts its configured rewards into a
 * list, then draws the button for the current reward state along with the reward list. Claiming
 * marks the entry as claimed and dispatches RefreshMagicDragonHoleAward, which both this view and
 * the challenge window handle by reloading their data.
 */
using HonorCore.Enent;
using HonorCore.Misc;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.layout;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    class MagicDragonHoleAwardView : AorWindowBase
    {
        private Transform mTran;
        AorButton mGetAwardBtn;//领取按钮
        Image mGetAwardBtnImage;//领取按钮image
        AorText mGetAwardBtnText;//领取按钮text
        MyScrollList mAwardScrollList;//奖励列表
        AorButton mCloseBtn;//关闭按钮
        MagicDragonHoleData mData;//数据
        private List<AwardData> mAwardData;//奖励列表数据
        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            mGetAwardBtn = UIUtils.GetChild<AorButton>(mTran, "Bg/Bottom/GetAwardBtn");
            mGetAwardBtnText = UIUtils.GetChild<AorText>(mTran, "Bg/Bottom/GetAwardBtn/Text");
            mGetAwardBtnImage = mGetAwardBtn.gameObject.GetComponent<Image>();
            mAwardScrollList= UIUtils.GetChild<MyScrollList>(mTran, "Bg/Bottom/scrollRect");
            mCloseBtn = UIUtils.GetChild<AorButton>(mTran, "Bg/btn_close");
        }

        protected override void OnStart()
        {
            base.OnStart();
            InitBtnEvent();
            var args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MagicDragonHoleAwardView);
            mData = args[0] as MagicDragonHoleData;
            // Rewards are converted once here; later refreshes reuse this list and re-read only
            // the reward state.
            mAwardData = GetAwardManager.Instance.ConfigArryToAwardList(mData.mConfig.CarnetAward);
            InitEvent();
            Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveEvent();
        }

        /// <summary>
        /// 初始化事件
        /// </summary>
        private void InitEvent()
        {
            Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshMagicDragonHoleAward, OnRefreshAwardState);
        }

        /// <summary>
        /// 移除事件
        /// </summary>
        private void RemoveEvent()
        {
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshMagicDragonHoleAward, OnRefreshAwardState);
        }

        /// <summary>
        /// 刷新奖励状态
        /// </summary>
        /// <param name="args"></param>
        private void OnRefreshAwardState(params object[] args)
        {
            // Fetches the entry again from the model by its id, so mData is replaced with the
            // model's current object.
            long id = mData.id;
            mData = MagicDragonHoleModel.Inst.GetMagicDragonHoleDataById(id);
            Init();
        }

        /// <summary>
        /// 初始化按钮事件
        /// </summary>
        private void InitBtnEvent()
        {
            UIUtils.JustAddOneButtonEvent(mCloseBtn, CloseBtnOnClick);
            UIUtils.JustAddOneButtonEvent(mGetAwardBtn, GetAwardBtnOnClick);
            
        }

        /// <summary>
        /// 领取奖励
        /// </summary>
        private void GetAwardBtnOnClick()
        {
            // Captured in a local so the callback updates the entry that was clicked, even if
            // mData is replaced before the reply arrives.
            MagicDragonHoleData _holeData = mData;
            MagicDragonHoleModel.Inst.GetPassAward((int)mData.id, ()=> {
                _holeData.mRewardState = TaskAwardBoxState.HasGetAward;
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshMagicDragonHoleAward);
            });
        }

        /// <summary>
        /// 关闭界面
        /// </summary>
        private void CloseBtnOnClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MagicDragonHoleAwardView);
        }

        /// <summary>
        /// 界面初始化
        /// </summary>
        private void Init()
        {
            // Claimable shows a white, enabled button; the two other states show a black, disabled
            // one. Alpha is kept in each case, and any other state leaves the button as it was.
            switch (mData.mRewardState)
            {
                case TaskAwardBoxState.CanGetAward:
                    mGetAwardBtnImage.color = new Color(1, 1, 1, mGetAwardBtnImage.color.a);
                    mGetAwardBtn.enabled = true;
                    mGetAwardBtnText.text = Lang.get("Task_Get");
                    break;
                case TaskAwardBoxState.CanTGetAward:
                    mGetAwardBtnImage.color = new Color(0, 0, 0, mGetAwardBtnImage.color.a);
                    mGetAwardBtn.enabled = false;
                    mGetAwardBtnText.text = Lang.get("Task_Get"); ;
                    break;
                case TaskAwardBoxState.HasGetAward:
                    mGetAwardBtnImage.color = new Color(0, 0, 0, mGetAwardBtnImage.color.a);
                    mGetAwardBtn.enabled = false;
                    mGetAwardBtnText.text = Lang.get("Task_HasGet");
                    break;
                default:
                    break;
            }
            
            // The reward list is rebuilt on every Init, including after each award refresh.
            mAwardScrollList.StartUpdataDragInfo(mAwardData.Count, RefreshItem, "TSUprefabs/MagicDragonHoleAwardView/MagicDragonHoleAwardItem");
        }

        /// <summary>
        /// 刷新奖励列表
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="index"></param>
        private void RefreshItem(Transform tran, int index)
        {
            // Unlike the other lists, no component is added here; the row prefab has to carry
            // ItemPref already.
            ItemPref item=tran.gameObject.GetComponent<ItemPref>();
            item.SetData(mAwardData[index],true);
        }
    }
}
