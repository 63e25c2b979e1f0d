/*
 * Tracks a daily recharge activity. The info payload builds one entry per day. User info selects
 * the current day's entry and sets its claim state from the day's recharge amount and the server
 * state; the red point shows when that entry is claimable.
 */
using System;
using System.Collections.Generic;
using HonorCore.Net.Erl;

namespace GameLib
{
    public class ActivityEveryDayRecharge : ActivityDataBase
    {
        public int CurrentDay;
        public int CurrentDayRechargeCount;

        public List<ActivityEveryDayRechargeData> ActivityEveryDayRechargeDataList = new List<ActivityEveryDayRechargeData>();

        public ActivityEveryDayRechargeData CurrentData;

        /// <summary>
        /// Completed days are CurrentDay - 1 once the extra award is taken, otherwise CurrentDay -
        /// 2, never below 0. Day 3 without the extra award gives 1.
        /// </summary>
        public int CompletedDayCount
        {
            get
            {
                int count = 0;
                if (GotExtraAward == 1)
                    count = CurrentDay - 1;
                else
                    count = CurrentDay - 2;

                return count < 0 ? 0 : count;
            }
        }

        public int State;
        public int GotExtraAward;
        public ActivityEveryDayRecharge()
        {
        }

        public override void InitActivityInfo(ErlArray erlArray)
        {
            base.InitActivityInfo(erlArray);
            var xArray = erlArray.Value[0] as ErlArray;
            var info = xArray.Value[1] as ErlArray;
            ActivityEveryDayRechargeDataList.Clear();

            int dropCount = 0;
            dropCount = info.Value.Length;
            for (int i = 0; i < dropCount; i++)
            {
                var array = info.Value[i] as ErlArray;
                ActivityEveryDayRechargeDataList.Add(new ActivityEveryDayRechargeData(array));
            }
        }

        public override void InitActivityUserInfo(ErlArray erlArray)
        {
            base.InitActivityUserInfo(erlArray);
            var info = erlArray.Value[1] as ErlArray;

            CurrentDay = StringUtils.Str2Int(info.Value[0].GetValueString());
            // Days beyond the configured list map to the last entry, so day 9 with 7 entries uses
            // entry 7. CurrentDay must be at least 1 for the index below.
            int index = CurrentDay > this.ActivityEveryDayRechargeDataList.Count ? this.ActivityEveryDayRechargeDataList.Count : CurrentDay;
            CurrentDayRechargeCount = StringUtils.Str2Int(info.Value[1].GetValueString());
            State = StringUtils.Str2Int(info.Value[2].GetValueString());
            GotExtraAward = StringUtils.Str2Int(info.Value[3].GetValueString());

            CurrentData = this.ActivityEveryDayRechargeDataList[index - 1];
            // Below the day's target the state is 0. At or above it, server state 0 maps to 1 and
            // server state 1 maps to 2; any other value leaves the entry's state unchanged.
            if (CurrentDayRechargeCount < CurrentData.AllCount)
                CurrentData.State = 0;
            else
            {
                if (State.Equals(0))
                    CurrentData.State = 1;
                else if (State.Equals(1))
                    CurrentData.State = 2;
            }
        }

        public override bool IsShowRedPoint()
        {
            if (CurrentData != null)
                return base.IsShowRedPoint() || CurrentData.State == 1;
            return base.IsShowRedPoint();
        }
    }
}
