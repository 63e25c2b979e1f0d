/*
 * Holds one lottery's client-side state: its config, its draw counters and its free-draw
 * countdown. Instances are built either from a config sid or, for the time-limited type, from a
 * server ErlArray. A time-limited instance never loads m_BaseData, so the getters branch on m_Type
 * before reading config. UpdateData and LotteryFinish feed the counters, and UpdateFreeTime ticks
 * the countdown. The free-draw events fire when a free draw is used and when the countdown reaches
 * zero. The time-limited cost table is addressed by 1-based indexes from GetTimeLimitItemIndex,
 * and GetTimeLimitCost and GetTimeLimitScore read it with the same numbering.
 */
using UnityEngine;
using System.Collections;
using HonorCore.Config;
using HonorCore.Time;
using HonorCore.Net;
using HonorCore.Net.Erl;
using System.Collections.Generic;
using System;
using GameLib;
using System.Linq;

namespace GameLib
{
    public class LotteryData
    {
        long m_nSid;

        /// <summary>
        /// Loaded only by the sid constructor; stays null for time-limited lotteries built from an
        /// ErlArray.
        /// </summary>
        LotteryConfig m_BaseData;

        LotteryType m_Type;
        int m_nTodayTime;   //今日已经摇奖次数
        int m_nFreeTime;    //剩余免费次数
        /// <summary>
        /// Remaining countdown, in the same units as TimeKit.GetSecondTime; zero or below means it
        /// has run out.
        /// </summary>
        int m_nNextTime;    //下次免费时间
        /// <summary>
        /// Absolute end time of the countdown, set in LotteryFinish and read back by
        /// UpdateFreeTime.
        /// </summary>
        public long mNextFreeTime;
        int m_nSumTime;     //累计免费次数
        int m_nSumTime_TenTimes;    //累计10连次数

        int m_nGiftId;
        /// <summary>
        /// Used only for the time-limited type; other types read freeTime and cd from m_BaseData.
        /// </summary>
        int m_nMaxFreeTime; //免费次数
        int m_nColdTime;    //免费时间间隔

        /// <summary>
        /// One row of the time-limited cost table: its position, a time value, its cost awards and
        /// a score.
        /// </summary>
        class LotteryItem
        {
            public int m_nIndex;
            public int m_nTime;
            public List<AwardData> m_nCost;
            public int m_nScore;
        }

        /// <summary>
        /// Rows in server order; row i is reached by the 1-based index i + 1.
        /// </summary>
        List<LotteryItem> m_nItems = new List<LotteryItem>();
        public long Sid
        {
            get
            {
                return m_nSid;
            }
        }

        public LotteryType Type
        {
            get
            {
                return m_Type;
            }
        }

        public int TodayTime
        {
            get
            {
                return m_nTodayTime;
            }
        }

        public int FreeTime
        {
            get
            {
                return m_nFreeTime;
            }
        }

        public int NextTime
        {
            get
            {
                return m_nNextTime;
            }
        }

        public int SumTime
        {
            get
            {
                return m_nSumTime;
            }
        }

        public int SumTime_TenTimes
        {
            get
            {
                return m_nSumTime_TenTimes;
            }
        }

        public int GiftId
        {
            get
            {
                return m_nGiftId;
            }
        }

        public LotteryData(long sid)
        {
            m_nSid = sid;
            m_BaseData = ConfigManager.Instance.GetConfigFromDic<LotteryConfig>(m_nSid);
            m_Type = (LotteryType)m_BaseData.type;
            m_nGiftId = m_BaseData.giftId;
        }

        /// <summary>
        /// Time-limited lotteries take their settings from the server array and leave m_BaseData
        /// unset.
        /// </summary>
        public LotteryData(long sid, ErlArray array)
        {
            m_nSid = sid;
            m_Type = LotteryType.TimeLimitLottery;
            UpdateTimeLimitData(array);
        }

        public void UpdateSid(long sid)
        {
            m_nSid = sid;
        }

        public void UpdateGiftSid(int sid)
        {
            m_nGiftId = sid;
        }

        /// <summary>
        /// The array holds max free draws at [1], the cooldown at [2], and at [3] a list of [time,
        /// cost array, score] rows; element [0] is not read here. The table is rebuilt from scratch
        /// on each call.
        /// </summary>
        public void UpdateTimeLimitData(ErlArray array)
        {
            m_nItems.Clear();
            m_nMaxFreeTime = StringUtils.ToInt(array.Value[1].GetValueString());
            m_nColdTime= StringUtils.ToInt(array.Value[2].GetValueString());

            var ArrayAward = array.Value[3] as ErlArray;
            for (int i = 0; i < ArrayAward.Value.Length; ++i)
            {
                var ArrayList = ArrayAward.Value[i] as HonorCore.Net.Erl.ErlArray;

                int index = i;
                int nTime = StringUtils.ToInt(ArrayList.Value[0].GetValueString());
                var ArrayCost = ArrayList.Value[1] as ErlArray;
                var listCost = PlayerModel.Inst.ParseAward(ArrayCost, 1);
                int nScore = StringUtils.ToInt(ArrayList.Value[2].GetValueString());
                LotteryItem item = new LotteryItem();
                item.m_nIndex = index;
                item.m_nTime = nTime;
                item.m_nCost = listCost;
                item.m_nScore = nScore;
                m_nItems.Add(item);
            }
        }

        public void UpdateData(int sumTime, int sumTime_TenTime, int nextTime, int freeTime, int todayTime)
        {
            m_nTodayTime = todayTime;
            m_nFreeTime = freeTime;
            m_nNextTime = nextTime;
            m_nSumTime = sumTime;
            m_nSumTime_TenTimes = sumTime_TenTime;

            if (m_Type == LotteryType.Hero_GoldLottery)
            {
                InitLocalPush();
            }
        }

        /// <summary>
        /// Counts draws and consumes a free draw only when a single draw is made while free draws
        /// remain and the countdown is done. In that case the countdown restarts from config cd, or
        /// from m_nColdTime for time-limited lotteries. For example, LotteryFinish(10) adds 10 to
        /// today's and the total count and 1 to the ten-draw count, without touching free draws.
        /// </summary>
        public void LotteryFinish(int lotteryTime)
        {
            m_nTodayTime += lotteryTime;
            if (m_nFreeTime > 0 && m_nNextTime <= 0 && lotteryTime == 1)
            {
                m_nFreeTime--;
                if (m_nNextTime <= 0)
                {
                    if (m_Type != LotteryType.TimeLimitLottery) {
                        m_nNextTime = m_BaseData.cd;
                        mNextFreeTime = TimeKit.GetSecondTime() + m_BaseData.cd;
                    }
                    else {
                        m_nNextTime = m_nColdTime;
                        mNextFreeTime = TimeKit.GetSecondTime() + m_nColdTime;
                    }
                }
                Main.Inst.GlobalEvent.DispatchEvent(eName.WineShopFreeEvent);
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.BuildingBubble_WineShop);
            }


            if (lotteryTime == 10)
            {
                m_nSumTime_TenTimes++;
            }
            m_nSumTime += lotteryTime;
        }

        /// <summary>
        /// Recomputes the countdown from the stored end time. The event fires once when the result
        /// reaches zero or below.
        /// </summary>
        public void UpdateFreeTime()
        {
            if (m_nNextTime > 0)
            {
                // Seconds left until the stored end time; with an end of 1000 and a current time
                // of 940 this gives 60. After it reaches zero the outer check stops further
                // updates.
                m_nNextTime = (int)(mNextFreeTime - TimeKit.GetSecondTime());
                if (m_nNextTime <= 0)
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eName.WineShopFreeEvent);
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.BuildingBubble_WineShop);
                }
            }
        }

        /// <summary>
        /// The same free condition that LotteryFinish uses to decide whether a draw is free.
        /// </summary>
        public bool IsFreeState()
        {
            if (m_nFreeTime > 0 && m_nNextTime <= 0)
            {
                return true;
            }
            return false;
        }

        public List<long> GetAwardPoolItemIds()
        {
            if (m_Type == LotteryType.TimeLimitLottery)
            {
                return new List<long>();
            }
            return m_BaseData.previewID.ToList();
        }

        /// <summary>
        /// Schedules a local notification after m_nNextTime with an id derived from the sid, so sid
        /// 3 gives 900003 and each sid gets its own id.
        /// </summary>
        public void InitLocalPush()
        {
            PushType pType = PushType.PUSH_ALL_MAX;
            string strTip = "";
            pType = PushType.PUSH_FETE_CANGET;
            strTip = Lang.get("SDKPUSHTip_3");
            LocalPushModel.Inst.SendLocalPush(pType, strTip, m_nNextTime, 900000 + (int)Sid);
        }

        /// <summary>
        /// Draw cap that grows with player level: with timePara {5, 10, 2} and level 25, integer
        /// division gives 5 + 2 * 2 = 9. Without a three-element timePara it falls back to
        /// timeLimit, and the time-limited type always gets 0.
        /// </summary>
        public int GetMaxTime()
        {
            if (m_Type != LotteryType.TimeLimitLottery)
            {
                if (null != m_BaseData.timePara && m_BaseData.timePara.Length == 3)
                {
                    int base1 = m_BaseData.timePara[0];
                    int base2 = m_BaseData.timePara[1];
                    int base3 = m_BaseData.timePara[2];

                    int level = PlayerModel.Inst.Lv;
                    //base1 + floor(level/base2)*base3
                    return base1 + (level / base2) * base3;
                }
                else
                    return m_BaseData.timeLimit;
            }
            return 0; 
        }

        public int GetGiftId()
        {
            return m_nGiftId;
        }

        public int GetMaxFreeTime()
        {
            if (m_Type != LotteryType.TimeLimitLottery)
            {
                return m_BaseData.freeTime;
            }
            return m_nMaxFreeTime;
        }



        /// <summary>
        /// The high-tier gold lottery and the time-limited type report no item.
        /// </summary>
        public long GetItemID()
        {
            if (m_Type == LotteryType.Hero_GoldLottery_High)
            {
                return 0;
            }
            if (m_Type != LotteryType.TimeLimitLottery)
            {
                return m_BaseData.itemId;
            }
            return 0;
        }

        public int GetOnceCost()
        {
            if (m_Type != LotteryType.TimeLimitLottery)
            {
                return m_BaseData.onceCost;
            }
            return 0;
        }

        public int GetTenTimesCost()
        {
            if (m_Type != LotteryType.TimeLimitLottery)
            {
                return m_BaseData.tenCost;
            }
            return 0;
        }

        public int GetTenTimesCost_Origin()
        {
            if (m_Type != LotteryType.TimeLimitLottery)
            {
                return m_BaseData.tenOriginal;
            }
            return 0;
        }

        public int GetTimeLimit()
        {
            if (m_Type == LotteryType.Hero_GoldLottery_High)
            {
                return 0;
            }
            if (m_Type != LotteryType.TimeLimitLottery)
            {
                return m_BaseData.timeLimit;
            }
            return 0;
        }

        /// <summary>
        /// The index is 1-based, so index 2 returns row 1. Index 0 or an index past the row count
        /// returns null.
        /// </summary>
        public List<AwardData> GetTimeLimitCost(int index)
        {
            if (index > 0 && m_nItems.Count >= index)
            {
                return m_nItems[index - 1].m_nCost;
            }
            return null;
        }

        public int GetTimeLimitScore(int index)
        {
            if (index > 0 && m_nItems.Count >= index)
            {
                return m_nItems[index - 1].m_nScore;
            }
            return 0;
        }

        /// <summary>
        /// Single draws are affordable when free or when row 1 (index 2) can be paid. Ten draws are
        /// affordable when either row 3 (index 4, if present with costs) or row 2 (index 3) can be
        /// paid. Non-time-limited types return false.
        /// </summary>
        public bool CheckTimeLimitItemEnough(int time)
        {
            bool ret = true;
            if (m_Type == LotteryType.TimeLimitLottery)
            {
                if (time == 1)
                {
                    if (m_nNextTime <= 0 && m_nFreeTime > 0)
                    {
                        return true;
                    }

                    LotteryItem item = m_nItems[1];
                    return CheckItemEnoughBySpecItemCost(item);
                }
                else
                {
                    ret = false;
                    if (m_nItems.Count > 3 && m_nItems[3].m_nCost.Count > 0)
                    {
                        ret |= CheckItemEnoughBySpecItemCost(m_nItems[3]);
                    }
                    ret |= CheckItemEnoughBySpecItemCost(m_nItems[2]);
                    return ret;
                }
            }
            return false;
        }

        /// <summary>
        /// Picks the 1-based row index that matches CheckTimeLimitItemEnough: 1 for a free single
        /// draw, 2 for a paid single draw, 4 for a ten-draw when row 3 has costs, and 3 otherwise.
        /// </summary>
        public int GetTimeLimitItemIndex(int time)
        {
            if (m_Type == LotteryType.TimeLimitLottery)
            {
                if (time == 1)
                {
                    if (m_nFreeTime > 0 && m_nNextTime <= 0)
                    {
                        //免费摇奖
                        return 1;
                    }

                    return 2;
                }
                else
                {
                    if (m_nItems.Count > 3 && m_nItems[3].m_nCost.Count > 0)
                    {
                        return 4;
                    }
                    return 3;
                }
            }
            return 0;
        }

        /// <summary>
        /// An empty cost list counts as unaffordable. Cost entries that are neither props nor
        /// resources are not checked, so they never block the result.
        /// </summary>
        bool CheckItemEnoughBySpecItemCost(LotteryItem item)
        {
            if (item.m_nCost.Count == 0)
            {
                return false;
            }

            for (int i = 0; i < item.m_nCost.Count; i++)
            {
                ObjectType obj = GameUtils.GetTypeWithAwardType(item.m_nCost[i].type);
                int num = item.m_nCost[i].num;
                if (obj == ObjectType.Prop)
                {
                    if (!BagManager.Inst.CheckItemCountEnough(item.m_nCost[i].sid, num, false))
                    {
                        return false;
                    }
                }
                else if (obj == ObjectType.Resource)
                {
                    if (!PlayerModel.Inst.CheckCoinEnough((ResType)item.m_nCost[i].sid, num))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
