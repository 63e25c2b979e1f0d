/*
 * Holds one crystal's id and its stored time value. It fetches the crystal and item configs from
 * the config manager on first access and caches them. The remaining wait is derived from that
 * stored time plus the config's hang-up time.
 */
using UnityEngine;
using HonorCore.Misc;
using HonorCore.Config;
using HonorCore.Time;

namespace GameLib
{
    public class CrystalInfo
    {
        public long CrystalSid;
        public long Countdown;
        private ItemConfig m_ItemConfig;
        private CrystalConfig m_BaseConfig;
        public CrystalInfo(long sid, long time)
        {
            CrystalSid = sid;
            Countdown = time;
        }
        public CrystalConfig BaseConfig
        {
            get
            {
                if (m_BaseConfig == null)
                {
                    m_BaseConfig = ConfigManager.Instance.GetConfigFromDic<CrystalConfig>(CrystalSid);
                }
                return m_BaseConfig;
            }
        }
        public ItemConfig ItemC
        {
            get
            {
                if (m_ItemConfig == null)
                {
                    m_ItemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(BaseConfig.ItemSid);
                }
                return m_ItemConfig;
            }
        }
        public long GetCountdown()
        {
            // The stored Countdown value works as a start time here. Example: Countdown 1000,
            // HangUpTime 3600 and now 4000 give 1000+3600-4000 = 600 left. Zero or a negative
            // result means the wait is over.
            return (Countdown + BaseConfig.HangUpTime) - (long)TimeKit.GetNowUnixTime();
        }
    }
}
