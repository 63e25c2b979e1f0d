using System.Collections.Generic;
using HonorCore.Net.Erl;

namespace GameLib
{
    /// <summary>
    /// 定时签到活动: one reward row a day. The user data tells how many days are claimed and whether
    /// today's row can be claimed; the row after the claimed ones is today's.
    /// </summary>
    public class TimeSignInActivityData : ActivityDataBase
    {
        public List<TimeSignInActivityRechargeData> TimeSignInActivityRechargeDatas = new List<TimeSignInActivityRechargeData>();

        public override void InitActivityInfo(ErlArray erlArray)
        {
            base.InitActivityInfo(erlArray);
            ErlArray info = (erlArray.Value[0] as ErlArray).Value[1] as ErlArray;
            TimeSignInActivityRechargeDatas.Clear();
            for (int i = 0; i < info.Value.Length; i++)
            {
                TimeSignInActivityRechargeDatas.Add(new TimeSignInActivityRechargeData(info.Value[i] as ErlArray));
            }
        }

        /// <summary>
        /// [.., [days claimed, 1 when today's row can be claimed]].
        /// </summary>
        public override void InitActivityUserInfo(ErlArray erlArray)
        {
            base.InitActivityUserInfo(erlArray);
            ErlArray info = erlArray.Value[1] as ErlArray;
            int claimed = StringUtils.Str2Int(info.Value[0].GetValueString());
            bool canToday = info.Value.Length > 1 && info.Value[1].GetValueString() == "1";
            for (int i = 0; i < TimeSignInActivityRechargeDatas.Count; i++)
            {
                TimeSignInActivityRechargeDatas[i].ItemState = i < claimed ? eItemstate.ALREADY : (i == claimed && canToday ? eItemstate.CAN : eItemstate.CANNOT);
            }
        }

        public override bool IsShowRedPoint()
        {
            return base.IsShowRedPoint() || TimeSignInActivityRechargeDatas.Exists(d => d.ItemState == eItemstate.CAN);
        }
    }
}
