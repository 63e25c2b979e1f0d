/*
 * Single-recharge activity. The info payload builds the reward list, and user info sets the claims
 * and recharge count of each listed reward, then derives the state that drives the red point.
 * Rewards missing from user info keep their previous state.
 */
using System.Collections.Generic;
using HonorCore.Net.Erl;

namespace GameLib
{
    public class ActivityOneRecharge : ActivityDataBase
    {
        public List<OneActivityRechargeData> ActivityRechargeDataList = new List<OneActivityRechargeData>();
        public ActivityOneRecharge()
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
                ActivityRechargeDataList.Add(new OneActivityRechargeData(data));
            }
        }

        public override void InitActivityUserInfo(ErlArray erlArray)
        {
            base.InitActivityUserInfo(erlArray);
            var info = erlArray.Value[1] as ErlArray;

            for (int i = 0; i < info.Value.Length; i++)
            {
                var _info = info.Value[i] as ErlArray;

                int sid= StringUtils.Str2Int(_info.Value[0].GetValueString());

                // Each sid in user info must match a loaded reward, since the result of Find is
                // used without a check.
                OneActivityRechargeData activity = this.ActivityRechargeDataList.Find(v => v.Sid == sid);
                activity.GotTimes = StringUtils.Str2Int(_info.Value[1].GetValueString());
                activity.CurrentCount = StringUtils.Str2Int(_info.Value[2].GetValueString());

                // State is 2 when the claims reach AllCount, 0 when recharges exceed claims, and 1
                // otherwise. With AllCount 3, CurrentCount 2 and GotTimes 1 the state is 0; with
                // GotTimes 2 it is 1.
                if (activity.GotTimes == activity.AllCount)
                {
                    activity.ItemState = 2;
                }
                else if (activity.CurrentCount - activity.GotTimes > 0)
                {
                    activity.ItemState = 0;
                }
                else
                {
                    activity.ItemState = 1;
                }
            }
        }

        /// <summary>
        /// True if the base class asks for a red point or any reward is in state 0.
        /// </summary>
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
