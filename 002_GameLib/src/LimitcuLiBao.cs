/*
 * Tracks one limited recharge offer by type and sid; a successful payment sets an expiry and
 * schedules a timer that removes this entry from RechargeModel, while SetTimeClose cancels that
 * timer without removing it.
 */
using HonorCore.Time;
namespace GameLib
{
    public class LimitcuLiBao
    {
        public RechargeType m_nType;
        public string m_nSid;
        public long _Time
        {
            get { return _time; }
            set { _time = value; }
        }
        public bool isSuccessForLimit = true;
        public bool isable = true;

        private long _time;

        public LimitcuLiBao(RechargeType type, string sid)
        {
            m_nType = type;
            m_nSid = sid;
        }
        private void TimeHandler()
        {
            TimerManager.RemoveTimer(TimeHandler);
            RechargeModel.Instance.RemoveLimitcuLibaoData(this);
        }
        public void SetTimeClose()
        {
            TimerManager.RemoveTimer(TimeHandler);
        }
        public long GetRemainTime()
        {
            // Goes negative once the expiry set by ChenkPay_Succesed has passed.
            return _Time - TimeKit.GetNowUnixTime();
        }
        public void ChenkPay_Succesed()
        {
            isSuccessForLimit = false;
            var times =
                StringUtils.Str2Int(
                    HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(62L, null).value);
            // Global config entry 62 gives both the offset from now and the timer delay, so with a
            // value of 3600 the expiry and the removal both fall 3600 past now.
            _Time = TimeKit.GetNowUnixTime() + times;
            isable = true;
            if (isable)
            {
                TimerManager.AddTimer(times, TimeHandler, true, false);
            }
            isable = false;
        }
    }
}
