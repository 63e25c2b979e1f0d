/*
 * Pairs one club level's config with the player's progress on it. The completion target comes from
 * a progress config keyed by the level id. Open, passed or closed state is asked of the shared
 * SociatyLevelModel instance, so State only gives meaningful answers after that model has parsed
 * its data.
 */
using HonorCore.Config;
using HonorCore.Net.Erl;

namespace GameLib
{
    public class SociatyLevelData
    {
        public LevelConfig config;
        public float CurrentProgress;
        public float AllProgress
        {
            get
            {
                // The target is looked up again on every read rather than stored, so a missing
                // progress config shows up when this property is read.
                SociatyLevelProgressConfig progressConfig = ConfigManager.Instance.GetConfigFromDic<SociatyLevelProgressConfig>(this.config.id, null);
                return progressConfig.AllProgress;
            }
        }
        public LevelState State
        {
            get
            {
                if (SociatyLevelModel.Instance.OnHasPassed(this.config.id))
                {
                    return LevelState.Passed;
                }
                if (SociatyLevelModel.Instance.OnIsOpen(this.config.id))
                {
                    return LevelState.Open;
                }
                return LevelState.Closed;
            }
        }
        public SociatyLevelData(LevelConfig config)
        {
            this.config = config;
        }
        public SociatyLevelData()
        {
        }
    }
}
