/*
 * Wraps one team template config, looked up by id through GetTeamSample, and exposes its limits,
 * cost and timing values. It also decides whether the local player may join by comparing the
 * player's PvP coin count and level, read from the PlayerModel singleton, against those limits. On
 * request it shows a floating message for the failed check. Every team type in GetTeamSample
 * builds a plain TeamSample from the config.
 */
using HonorCore.Config;

namespace GameLib
{
    public class TeamSample
    {
        TeamSampleConfig m_Config;
        public TeamSample(TeamSampleConfig config)
        {
            m_Config = config;
        }

        public int TeamType
        {
            get { return m_Config.TeamType; }
        }

        public int TeammateMaxNum
        {
            // PlayerLimit keeps the maximum at index 1 and the minimum at index 0, so it needs at
            // least two entries.
            get { return m_Config.PlayerLimit[1]; }
        }

        public int TeammateMinNum
        {
            get { return m_Config.PlayerLimit[0]; }
        }

        public int PlayerMinLv
        {
            get { return m_Config.LvLimit; }
        }

        public int CostNum
        {
            get { return m_Config.CostNum; }
        }

        public int MarchTime
        {
            get { return m_Config.MarchTime; }
        }

        public int JiJieTime
        {
            get { return m_Config.JiJieTime; }
        }

        public bool CostIsEnough
        {
            get { return PlayerModel.Inst.GetCoinCount(ResType.Res_Pvp) >= CostNum; }
        }

        public bool LvIsEnough
        {
            get { return PlayerModel.Inst.Lv >= PlayerMinLv; }
        }

        /// <summary>
        /// Virtual so a derived sample can add checks; isTips only controls whether a failure
        /// message is shown, not the result.
        /// </summary>
        public virtual bool IsMeetJoinCondition(bool isTips)
        {
            return IsMeetJoinConditionAction(isTips);
        }

        private bool IsMeetJoinConditionAction(bool isTips)
        {
            // Cost is checked before level, so when both fail only the cost message appears and
            // the level check is skipped.
            if (!CostIsEnough)
            {
                if (isTips)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Team_28"));
                }
                return false;
            }

            if (!LvIsEnough)
            {
                if (isTips)
                {
                    // The required level is passed as a format argument to the localized text.
                    PopViewManager.Instance.ShowFloatView(Lang.get("Team_29", PlayerMinLv));
                }
                return false;
            }

            return true;
        }

        public static TeamSample GetTeamSample(long configSid)
        {
            // The config's integer TeamType is cast to TeamTypeEnum to choose the case; unknown
            // values fall into default.
            TeamSampleConfig cfg = ConfigManager.Instance.GetConfigFromDic<TeamSampleConfig>(configSid);
            switch ((TeamTypeEnum)cfg.TeamType)
            {
                case TeamTypeEnum.normal:
                case TeamTypeEnum.mojing:
                case TeamTypeEnum.SociatyBoos:
                    return new TeamSample(cfg);
                case TeamTypeEnum.AttackDarkSoul:
                default:
                    return new TeamSample(cfg);
            }
        }
    }
}
