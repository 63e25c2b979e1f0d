/*
 * Cumulative recharge activity. The info payload builds the reward tiers. User info gives the
 * total recharged and the claimed sids, which together set each tier's state; any tier in state 0
 * lights the red point.
 */
using System.Collections.Generic;
using HonorCore.Net.Erl;


namespace GameLib
{
    public class ActivityTotalRecharge : ActivityDataBase
    {
        public List<TotalActivityRechargeData> ActivityRechargeDataList = new List<TotalActivityRechargeData>();
        public int CurrentRechargeCount;
        public ActivityTotalRecharge()
        {
        }

        public override void InitActivityInfo(ErlArray erlArray)
        {
            base.InitActivityInfo(erlArray);
            ActivityRechargeDataList.Clear();

            ErlArray xArray = erlArray.Value[0] as ErlArray;
            ErlArray array = xArray.Value[1] as ErlArray;

            int dropCount = 0;
            dropCount = array.Value.Length;
            for (int i = 0; i < dropCount; i++)
            {
                ErlArray data = array.Value[i] as ErlArray;
                TotalActivityRechargeData item= new TotalActivityRechargeData(data);
                ActivityRechargeDataList.Add(item);
            }
        }
        public override void InitActivityUserInfo(ErlArray erlArray)
        {
            base.InitActivityUserInfo(erlArray);
            var info = erlArray.Value[1] as ErlArray;

            CurrentRechargeCount = StringUtils.Str2Int(info.Value[1].GetValueString());

            // First pass: a tier is 0 once the total reaches its AllCount, otherwise 1. A total of
            // 300 with tiers of 100 and 500 gives 0 and 1.
            for(int i = 0; i < ActivityRechargeDataList.Count; i++)
            {
                TotalActivityRechargeData rechargeData = ActivityRechargeDataList[i];
                rechargeData.ItemState = CurrentRechargeCount >= rechargeData.AllCount ? 0 : 1;
            }

            // Second pass: claimed sids are set to 2, overriding the first pass, so the two loops
            // must run in this order. If the 100 tier above is listed, it becomes 2.
            ErlArray gotArray = info.Value[0] as ErlArray;
            for(int i = 0; i < gotArray.Value.Length; i++)
            {
                int sid = StringUtils.Str2Int(gotArray.Value[i].GetValueString());
                TotalActivityRechargeData rechargeData = ActivityRechargeDataList.Find(v => v.Sid == sid);
                rechargeData.ItemState = 2;
            }
        }

        public override bool IsShowRedPoint()
        {
            if (base.IsShowRedPoint())
                return true;
            for (int i = 0; i < ActivityRechargeDataList.Count; i++)
            {
                if (ActivityRechargeDataList[i].ItemState == 0)
                    return true;
            }
            return false;
        }
    }
}
