using System.Collections.Generic;
using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// The official ranks (OfficialConfig by id) and the hero attributes the player's rank adds:
    /// each attr row is [property name, value]; a value ending in '%' is a percentage.
    /// </summary>
    public class OfficialModel : ModelBase
    {
        private static OfficialModel instance;

        public static OfficialModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new OfficialModel();
                }
                return instance;
            }
        }

        private Dictionary<long, OfficialConfig> m_baseDataDic;

        public Dictionary<long, OfficialConfig> BaseDataDic
        {
            get
            {
                if (m_baseDataDic == null)
                {
                    m_baseDataDic = ConfigManager.Instance.GetConfigDictionary<OfficialConfig>();
                }
                return m_baseDataDic;
            }
        }

        /// <summary>
        /// The rank's name; empty for no rank.
        /// </summary>
        public string GetName(long officialLv)
        {
            OfficialConfig config;
            return BaseDataDic.TryGetValue(officialLv, out config) ? config.name : "";
        }

        /// <summary>
        /// The fixed value the player's rank adds to a property.
        /// </summary>
        public double CalcAddAttr(string propName)
        {
            return SumAttr(propName, false);
        }

        /// <summary>
        /// The percentage the player's rank adds to a property.
        /// </summary>
        public double AddPercentAttributeValue(string propName)
        {
            return SumAttr(propName, true);
        }

        private double SumAttr(string propName, bool percent)
        {
            OfficialConfig config;
            double sum = 0;
            if (!BaseDataDic.TryGetValue(PlayerModel.Inst.OfficialLv, out config) || config.attr == null)
            {
                return sum;
            }
            for (int i = 0; i < config.attr.Length; i++)
            {
                string[] attr = config.attr[i];
                if (attr.Length < 2 || attr[0] != propName || attr[1].EndsWith("%") != percent)
                {
                    continue;
                }
                sum += StringUtils.Str2Float(attr[1].TrimEnd('%'));
            }
            return sum;
        }

        public override void Dispose()
        {
            base.Dispose();
            instance = new OfficialModel();
        }
    }
}
