/*
 * Replaces the current two-recharge entry each time user info loads, building it from the whole
 * payload. The red point shows when the base class asks for one or that entry's state is 1.
 */
using HonorCore.Net.Erl;

namespace GameLib
{
    public class ActivityEveryDayTwoRecharge : ActivityDataBase
    {
        public ActivityEveryDayTwoRechargeData CurrentData;
        public ActivityEveryDayTwoRecharge()
        {
        }

        public override void InitActivityInfo(ErlArray erlArray)
        {
            base.InitActivityInfo(erlArray);
        }

        public override void InitActivityUserInfo(ErlArray erlArray)
        {
            base.InitActivityUserInfo(erlArray);
            CurrentData = new ActivityEveryDayTwoRechargeData(erlArray);
        }

        public override bool IsShowRedPoint()
        {
            if (CurrentData != null)
                return base.IsShowRedPoint() || CurrentData.State == 1;
            return base.IsShowRedPoint();
        }
    }
}
