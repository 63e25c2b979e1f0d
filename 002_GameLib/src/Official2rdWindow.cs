/*
 * Shows every official rank from OfficialModel in a recycled scroll list, with the player's own
 * rank found by matching PlayerModel.Inst.OfficialLv against config ids. OnStart copies the rank
 * configs once, finds the player's index, builds the list and subscribes to rank updates. An
 * update re-finds the index and redraws the shown items, and OnDestroy unsubscribes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;
using HonorFore.App;

namespace GameLib
{
    class Official2rdWindow : AorWindowBase
    {
        private AorWindowBase mAorWindowBase;
        private AorButton mCloseBtn;
        private MyScrollList mMyScrollList;
        private AorScrollRect mAorScrollRect;

        private List<OfficialConfig> mAllOffical;
        private int mSelfOfficialIndex;

        private int mCurrentSelectedIndex;

        protected override void OnStart()
        {
            base.OnStart();
            mAorWindowBase = this.transform.GetComponent<AorWindowBase>();
            mCloseBtn = this.transform.Find("root/CloseBtn").GetComponent<AorButton>();
            mMyScrollList = this.transform.Find("root/ScrollView").GetComponent<MyScrollList>();

            mAorScrollRect = mMyScrollList.GetComponent<AorScrollRect>();
            // Rank order is whatever order the dictionary's Values yields, and every index in this
            // window refers to this copy.
            mAllOffical = new List<OfficialConfig>(OfficialModel.Instance.BaseDataDic.Values);
            RefreshSelfOffcialIndex();

            InitView();

            mCloseBtn.onClick.AddListener(CloseView);

            AppMain.Instance.GlobalEvent.AddEvent(eName.PlayerOfficial_Update, OnReceiveOfficalUpdate);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
        }

        private void OnLeftBtn()
        {
            mAorScrollRect.StopMovement();
            // Stepping starts from the list's current NowIndex rather than the stored index, so it
            // follows any drag.
            mCurrentSelectedIndex = mMyScrollList.NowIndex;
            mCurrentSelectedIndex += 1;
            // Forward steps are capped at Count - 2; with 8 ranks, index 6 + 1 = 7 is pulled back
            // to 6.
            if (mCurrentSelectedIndex >= mAllOffical.Count - 2)
            {
                mCurrentSelectedIndex = mAllOffical.Count - 2;
            }
            RefreshBtnState();
            mMyScrollList.ResetItemListShow(mCurrentSelectedIndex);
        }

        private void OnRightBtn()
        {
            mAorScrollRect.StopMovement();
            mCurrentSelectedIndex = mMyScrollList.NowIndex;
            mCurrentSelectedIndex -= 1;
            // Backward steps stop at 0.
            if (mCurrentSelectedIndex <= 0)
            {
                mCurrentSelectedIndex = 0;
            }
            RefreshBtnState();
            mMyScrollList.ResetItemListShow(mCurrentSelectedIndex);
        }

        private void RefreshBtnState()
        {
        }

        //---------------------------数据处理事件-开始---------------------------
        /// <summary>
        /// 收到官职更新
        /// </summary>
        /// <param name="obj"></param>
        private void OnReceiveOfficalUpdate(params System.Object[] obj)
        {
            RefreshSelfOffcialIndex();
            RefreshView();
        }
        //---------------------------数据处理事件-结束---------------------------

        //---------------------------官职UI相关-开始---------------------------

        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitView()
        {
            // Starting index: the last rank stays on itself; otherwise it is one before the
            // player's rank, or 0 when the player is at index 0. With 6 ranks, self 5 gives 5,
            // self 3 gives 2, and self 0 gives 0.
            mCurrentSelectedIndex = mSelfOfficialIndex == mAllOffical.Count - 1 ? mAllOffical.Count - 1 : mSelfOfficialIndex > 0 ? mSelfOfficialIndex - 1 : mSelfOfficialIndex;
            RefreshBtnState();
            // Items are built from the named prefab and filled through RefreshItem for indexes 0
            // to Count - 1, starting at mCurrentSelectedIndex.
            mMyScrollList.StartUpdataDragInfo(mAllOffical.Count, RefreshItem, "CommRes/subs/2rdOfficialWindow_ItemPref", mCurrentSelectedIndex);
        }

        /// <summary>
        /// 刷新整个界面内容
        /// </summary>
        private void RefreshView()
        {
            mMyScrollList.RefreshAllShowItem();
        }

        private void RefreshItem(Transform _ThisTrans, int _index)
        {
            OfficialConfig data = mAllOffical[_index];
            OfficialItem thisItem = _ThisTrans.GetComponent<OfficialItem>();
            // Each item receives its own config and the player's rank id, so it can compare the
            // two.
            thisItem.InitData(data, mAllOffical[mSelfOfficialIndex].id);
        }


        private void RefreshSelfOffcialIndex()
        {
            // Linear search by id. When nothing matches, mSelfOfficialIndex keeps its previous
            // value, which is 0 on first use.
            for (int i = 0; i < mAllOffical.Count; i++)
            {
                if (mAllOffical[i].id == PlayerModel.Inst.OfficialLv)
                {
                    mSelfOfficialIndex = i;
                    return;
                }
            }
        }

        //---------------------------官职UI相关-结束---------------------------

        private void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.Official2rdWindow);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Pairs with the AddEvent in OnStart so the global event stops calling into a
            // destroyed window.
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.PlayerOfficial_Update, OnReceiveOfficalUpdate);
        }
    }

  
}
