using HonorCore.Config;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// 四季: the seasons follow one another from the day the server opened, each lasting its
    /// SeasonConfig day count, in id order, and then start over.
    /// </summary>
    public class SeasonModel : ModelBase
    {
        private static SeasonModel instance;

        public static SeasonModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SeasonModel();
                }
                return instance;
            }
        }

        private SeasonConfig mCurSeason;
        private bool mIsListen;

        /// <summary>
        /// Works out the season of today and follows the day changes.
        /// </summary>
        public void Init()
        {
            mCurSeason = CalcSeason(CommonModel.Inst.GetOpenServerPassDay());
            if (!mIsListen)
            {
                mIsListen = true;
                AppMain.Instance.GlobalEvent.AddEvent(eName.OnAcrossDay, OnAcrossDay);
            }
        }

        public SeasonConfig GetCurSeasonConfig()
        {
            if (mCurSeason == null)
            {
                mCurSeason = CalcSeason(CommonModel.Inst.GetOpenServerPassDay());
            }
            return mCurSeason;
        }

        /// <summary>
        /// The language table id of the main city's sound of the season.
        /// </summary>
        public long GetCurSeasonMainAudioPath()
        {
            SeasonConfig config = GetCurSeasonConfig();
            return config == null ? 0 : config.mainAudioPath;
        }

        /// <summary>
        /// The season of the given day, the opening day being day 1.
        /// </summary>
        private SeasonConfig CalcSeason(int day)
        {
            long[] sids = ConfigManager.Instance.GetConfigSidDic<SeasonConfig>();
            if (sids.Length == 0)
            {
                return null;
            }
            int cycle = 0;
            for (int i = 0; i < sids.Length; i++)
            {
                cycle += ConfigManager.Instance.GetConfigFromDic<SeasonConfig>(sids[i]).day;
            }
            int rest = cycle > 0 ? (day - 1) % cycle : 0;
            for (int i = 0; i < sids.Length; i++)
            {
                SeasonConfig config = ConfigManager.Instance.GetConfigFromDic<SeasonConfig>(sids[i]);
                if (rest < config.day)
                {
                    return config;
                }
                rest -= config.day;
            }
            return ConfigManager.Instance.GetConfigFromDic<SeasonConfig>(sids[0]);
        }

        private void OnAcrossDay(params object[] args)
        {
            mCurSeason = CalcSeason(CommonModel.Inst.GetOpenServerPassDay());
        }

        public override void Dispose()
        {
            base.Dispose();
            if (mIsListen)
            {
                AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnAcrossDay, OnAcrossDay);
            }
            instance = null;
        }
    }
}
