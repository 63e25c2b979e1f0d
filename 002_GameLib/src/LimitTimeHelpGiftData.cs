/*
 * Holds a time-limited gift offer parsed from positional Erlang-term arrays sent by the server.
 * Init reads the full layout. GetPushGiftData and PushGiftActiveNextItem both go to
 * ActiveNextItme, which reads a shorter layout, replaces only the active-item fields and then
 * shows the awards in slot 1. Fields are read purely by position, so each nested array must follow
 * the order read here; a short array or a non-array where an array is expected makes the access
 * fail.
 */
using System.Collections.Generic;
using HonorCore.Net.Erl;

namespace GameLib
{
    public class LimitTimeHelpGiftData
    {
        /// <summary>
        /// True when the first element parses to 1 or more; when it is false, the other fields keep
        /// their previous values.
        /// </summary>
        private bool mState;
        private List<AwardData> m_AwardDataList;
        public List<AwardData> AwardDataList { get { return m_AwardDataList; } }
        private string mRolePath;
        private string mTitlePath;
        private string mActivityName;
        private string mActivityIcon;
        private int mEndTime;
        private int mDelayTime;
        private int mMaxBuyNum;
        private int mAlreadyBuyNum;
        private string mEntryTitleNum;
        private string mEntryDescNum;
        private int mEntryID;
        private string mSDKEntryID;
        private int mNeenMoney;//购买该礼包需要的点券数量
        private int mActivityID;
        public string ActivityID { get { return mActivityID.ToString(); } }
        /// <summary>
        /// ActiveNextItme clears this list before refilling it, while Init appends to it.
        /// </summary>
        private List<string> mGoodIDList = new List<string>();
        public List<string> GoodIDList { get { return mGoodIDList; } }
        public bool State { get { return mState; } }
        public int EndTime { get { return mEndTime; } }
        public int NeenMoney { get { return mNeenMoney; } }
        /// <summary>
        /// Parsed with int.Parse on every read, which throws for text that is not an integer.
        /// </summary>
        public int EntryTitleNum { get { return int.Parse(mEntryTitleNum); } }
        public int EntryDescNum { get { return int.Parse(mEntryDescNum); } }
        public int MaxBuyNum { get { return mMaxBuyNum; } }
        public string TitlePath { get { return mTitlePath; } }

        public void Init(ErlArray _erl)
        {
            int index = 0;
            // Top-level layout: [state, name, icon, endTime, [rolePath, delay, activeData]].
            mState = StringUtils.Str2Int(_erl.Value[index++].GetValueString()) >= 1;
            if (!mState) { return; }
            mActivityName = _erl.Value[index++].GetValueString();
            mActivityIcon = _erl.Value[index++].GetValueString();
            mEndTime = StringUtils.Str2Int(_erl.Value[index++].GetValueString());
            ErlArray erl = _erl.Value[index] as ErlArray;
            // The index is reset to 0 for each nested array, because positions count from the
            // start of that array.
            index = 0;
            mRolePath = erl.Value[index++].GetValueString();
            mDelayTime = StringUtils.Str2Int(erl.Value[index++].GetValueString());
            ErlArray erlActiveData = erl.Value[index] as ErlArray;
            index = 0;
            mActivityID = StringUtils.Str2Int(erlActiveData.Value[index++].GetValueString());
            // Price-list layout: [goods-id array, money].
            ErlArray erlPriceList = erlActiveData.Value[index] as ErlArray;
            index = 0;
            ErlArray erlPriceMsg = erlPriceList.Value[index++] as ErlArray;
            for (int i = 0; i < erlPriceMsg.Value.Length; i++)
            {
                mGoodIDList.Add(erlPriceMsg.Value[i].GetValueString());
            }
            mNeenMoney = StringUtils.Str2Int(erlPriceList.Value[index++].GetValueString());
            // Jumps to 2 because slot 1 of activeData is the price list just read; then come
            // award, max buys, bought count, title number, description number and title path.
            index = 2;
            ErlArray erlAward = erlActiveData.Value[index++] as ErlArray;
            m_AwardDataList = PlayerModel.Inst.ParseAward(erlAward, 1);
            mMaxBuyNum = StringUtils.Str2Int(erlActiveData.Value[index++].GetValueString());
            mAlreadyBuyNum = StringUtils.Str2Int(erlActiveData.Value[index++].GetValueString());
            mEntryTitleNum = erlActiveData.Value[index++].GetValueString();
            mEntryDescNum = erlActiveData.Value[index++].GetValueString();
            mTitlePath = erlActiveData.Value[index++].GetValueString();
        }

        public void GetPushGiftData(ErlArray _erl)
        {
            ActiveNextItme(_erl);
        }

        public void PushGiftActiveNextItem(ErlArray _erl)
        {
            ActiveNextItme(_erl);
        }

        private void ActiveNextItme(ErlArray _erl)
        {
            int index = 0;
            // Push layout: [[state, activeData], awards]. After the state is read, index is 1, so
            // the same variable picks activeData from the inner array.
            ErlArray NextItemErl = _erl.Value[index] as ErlArray;
            mState = StringUtils.Str2Int(NextItemErl.Value[index++].GetValueString()) >= 1;
            // Name, icon, end time and title path are not in this layout, so they keep their
            // values from Init.
            if (mState)
            {
                ErlArray erlActiveData = NextItemErl.Value[index] as ErlArray;
                index = 0;
                mActivityID = StringUtils.Str2Int(erlActiveData.Value[index++].GetValueString());
                ErlArray erlPriceList = erlActiveData.Value[index] as ErlArray;
                index = 0;
                ErlArray erlPriceMsg = erlPriceList.Value[index++] as ErlArray;
                mGoodIDList.Clear();
                for (int i = 0; i < erlPriceMsg.Value.Length; i++)
                {
                    mGoodIDList.Add(erlPriceMsg.Value[i].GetValueString());
                }
                mNeenMoney = StringUtils.Str2Int(erlPriceList.Value[index++].GetValueString());
                index = 2;
                ErlArray erlAward = erlActiveData.Value[index++] as ErlArray;
                // These are the next item's awards; the obtained awards in slot 1 are kept apart.
                m_AwardDataList = PlayerModel.Inst.ParseAward(erlAward, 1);
                mMaxBuyNum = StringUtils.Str2Int(erlActiveData.Value[index++].GetValueString());
                mAlreadyBuyNum = StringUtils.Str2Int(erlActiveData.Value[index++].GetValueString());
                mEntryTitleNum = erlActiveData.Value[index++].GetValueString();
                mEntryDescNum = erlActiveData.Value[index++].GetValueString();
            }
            // Slot 1 is parsed whatever the state and is shown in an
            // auto-closing window.
            ErlArray _erlAward = _erl.Value[1] as ErlArray;
            List<AwardData> obtainedAwards = PlayerModel.Inst.ParseAward(_erlAward, 2);
            GetAwardManager.Instance.ShowGetAwardWindow(obtainedAwards, AwardCloseType.AutoClose);
        }
    }
}
