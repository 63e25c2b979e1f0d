using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// The exp table of the dragon levels.
    /// </summary>
    public class MagicDragonLevelModel : ModelBase
    {
        // Row of ExperienceConfig that holds the exp each dragon level starts at.
        private const long DRAGON_EXP_SID = 1;

        private static MagicDragonLevelModel m_Instance;

        public static MagicDragonLevelModel Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new MagicDragonLevelModel();
                }
                return m_Instance;
            }
        }

        public long[] GetMagicDragonExp()
        {
            return ConfigManager.Instance.GetConfigFromDic<ExperienceConfig>(DRAGON_EXP_SID).ExpValue;
        }

        public override void Dispose()
        {
            base.Dispose();
            m_Instance = null;
        }
    }
}
