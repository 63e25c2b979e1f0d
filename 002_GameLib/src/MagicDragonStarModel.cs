using System.Collections.Generic;
using HonorCore.Config;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// Reads the star table of a dragon: entry i of AttributeID and UpStarCost belongs to star i
    /// (the bonus at that star and the cost of the next one).
    /// </summary>
    public class MagicDragonStarModel : ModelBase
    {
        private static MagicDragonStarModel m_Instance;

        public static MagicDragonStarModel Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new MagicDragonStarModel();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// The global bonus a dragon has at the star.
        /// </summary>
        public AttributeClass GetDragonAttr(MagicDragonStarConfig config, int star)
        {
            AttributeClass attribute = new AttributeClass();
            if (config.AttributeID != null && config.AttributeID.Length > 0)
            {
                long attrID = config.AttributeID[Mathf.Clamp(star, 0, config.AttributeID.Length - 1)];
                attribute.AddAttribute(ConfigManager.Instance.GetConfigFromDic<MagicDragonAllAttributeConfig>(attrID).globalAttribute);
            }
            return attribute;
        }

        /// <summary>
        /// What the next star costs: the entry of the star holds "sid,count" costs joined by '+'.
        /// </summary>
        public List<CostInfo> GetUpStarCostByStar(MagicDragonStarConfig config, int star)
        {
            string cost = config.UpStarCost[Mathf.Clamp(star, 0, config.UpStarCost.Length - 1)];
            return CostInfo.GetCostInfoList(cost.Split('+'));
        }

        /// <summary>
        /// The highest talent effect opened at the star, or null before the first one opens.
        /// </summary>
        public MagicDragonTalentEffectConfig GetTalentByStar(MagicDragonStarConfig config, int star)
        {
            MagicDragonTalentBaseConfig baseConfig = ConfigManager.Instance.GetConfigFromDic<MagicDragonTalentBaseConfig>(config.TalentSid);
            MagicDragonTalentEffectConfig result = null;
            for (int i = 0; i < baseConfig.talenEffectIDs.Length; i++)
            {
                MagicDragonTalentEffectConfig effect = ConfigManager.Instance.GetConfigFromDic<MagicDragonTalentEffectConfig>(baseConfig.talenEffectIDs[i]);
                if (effect.openStar <= star && (result == null || effect.openStar >= result.openStar))
                {
                    result = effect;
                }
            }
            return result;
        }

        public override void Dispose()
        {
            base.Dispose();
            m_Instance = null;
        }
    }
}
