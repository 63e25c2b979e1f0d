using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// The exp tables of the dragon skills.
    /// </summary>
    public class MagicDragonSkillModel : ModelBase
    {
        private static MagicDragonSkillModel m_Instance;

        public static MagicDragonSkillModel Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new MagicDragonSkillModel();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// The exp each level of a skill starts at; expSid is the skill's SkillExpSid, a row of
        /// ExperienceConfig.
        /// </summary>
        public long[] GetSkillExpBySid(long expSid)
        {
            return ConfigManager.Instance.GetConfigFromDic<ExperienceConfig>(expSid).ExpValue;
        }

        public override void Dispose()
        {
            base.Dispose();
            m_Instance = null;
        }
    }
}
