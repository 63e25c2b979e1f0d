/*
 * Shows a ranking list. InitData takes the rank rows and the player's own rank, then fills the
 * player's rank, the model's maxChallengeFloor and a scroll list. The scroll list fills its rows
 * on demand through OnRefreshItem, indexing into mDataList.
 */
using System;
using System.Collections.Generic;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;
namespace GameLib
{
    class MagicDragonHoleRankView:MonoSwitch
    {
        private Transform mTran;
        private List<MapDragonHoleRankData> mDataList;
        private SelfRankData mRankData;

        private AorText mRankNumText;
        private AorText mTrieText;
        private MyScrollList mRankScroll;


        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            mRankScroll = UIUtils.GetChild<MyScrollList>(mTran, "Bg/Bottom/scrollRect");
            mRankNumText = UIUtils.GetChild<AorText>(mTran, "Bg/mRanking/Num");
            mTrieText = UIUtils.GetChild<AorText>(mTran, "Bg/tire/Num");
        }

        /// <summary>
        /// Init reads both arguments, so this must be called before the view shows data;
        /// mDataList.Count sets the row count.
        /// </summary>
        public void InitData(List<MapDragonHoleRankData> _dataList, SelfRankData _rankData)
        {
            mDataList = _dataList;
            mRankData = _rankData;
            Init();
        }

        private void Init()
        {
            //排名为0纳入千名之外
            if (mRankData.CurrentRanking == 0)
            {
                mRankNumText.text = Lang.get("MagicDragonHole_Rank_Desc1");
            } else
            {
                mRankNumText.text = mRankData.CurrentRanking.ToString();
            }
            mTrieText.text = MagicDragonHoleModel.Inst.maxChallengeFloor.ToString();
            mRankScroll.StartUpdataDragInfo(mDataList.Count, OnRefreshItem);
        }

        private void CloseBtnOnClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MagicDragonHoleRankView);
        }
        /// <summary>
        /// Called by the scroll list per visible row; each row needs rank, name and trie children,
        /// and index picks the mDataList entry.
        /// </summary>
        private void OnRefreshItem(Transform tran, int index)
        {
            AorText mRankNumberText = tran.Find("rank").GetComponent<AorText>();
            AorText mNameText = tran.Find("name").GetComponent<AorText>();
            AorText mTrieText = tran.Find("trie").GetComponent<AorText>();
            MapDragonHoleRankData _rankData = mDataList[index];
            mRankNumberText.text = _rankData.Order.ToString();
            mNameText.text = _rankData.Name;
            mTrieText.text = _rankData.floor.ToString();
        }
    }
}
