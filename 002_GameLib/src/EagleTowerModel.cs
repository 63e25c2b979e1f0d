/*
 * Lazily created singleton whose constructor copies every EagleTowerConfig from the config manager
 * into a dictionary keyed by config id and groups those ids by unlock level. Both dictionaries are
 * built once and returned by reference through the getters. Callers therefore share the same
 * instances, and any change made through a getter is seen everywhere.
 */
using System.Collections.Generic;
using HonorCore.Config;

namespace GameLib
{
    public class EagleTowerModel : ModelBase
    {
        private static EagleTowerModel instance;
        /// <summary>
        /// Filled only in the constructor and keyed by conf.id.
        /// </summary>
        private Dictionary<long, EagleTowerConfig> m_BaseDataDic;
        /// <summary>
        /// Each unlockLv maps to the ids that use it, in the order the config manager returned
        /// them.
        /// </summary>
        private Dictionary<int, List<long>> m_LvDic;
        public static EagleTowerModel Inst
        {
            get
            {
                if (instance == null)
                {
                    instance = new EagleTowerModel();
                }
                return instance;
            }
        }
        /// <summary>
        /// 鹰巢配置表
        /// </summary>
        public Dictionary<long, EagleTowerConfig> BaseDataDic
        {
            get
            {
                return m_BaseDataDic;
            }
        }

        /// <summary>
        /// 键 等级 值 list id
        /// </summary>
        public Dictionary<int, List<long>> LvDic
        {
            get
            {
                return m_LvDic;
            }
        }

        /// <summary>
        /// 根据鹰巢等级获取可发起军事情报的数量
        /// </summary>
        public int GetCurEagleLookCount(int lv)
        {
            // A missing key yields 0 rather than throwing.
            if (m_BaseDataDic.ContainsKey(lv))
            {
                return m_BaseDataDic[lv].lookMaxCount;
            }
            return 0;
        }

        public EagleTowerModel()
        {
            m_LvDic = new Dictionary<int, List<long>>();
            m_BaseDataDic = new Dictionary<long, EagleTowerConfig>();
            long[] arry = ConfigManager.Instance.GetConfigSidDic<EagleTowerConfig>();
            for (int i = 0; i < arry.Length; i++)
            {
                var conf = ConfigManager.Instance.GetConfigFromDic<EagleTowerConfig>(arry[i]);
                // Indexer assignment, so a repeated id overwrites the earlier entry instead of
                // throwing as Add would.
                m_BaseDataDic[conf.id] = conf;
                var lv = conf.unlockLv;
                // The list is created the first time a level appears; configs 1 and 2 with
                // unlockLv 5 give m_LvDic[5] = [1, 2].
                if (!m_LvDic.ContainsKey(lv))
                {
                    m_LvDic[lv] = new List<long>();
                }
                m_LvDic[lv].Add(conf.id);
            }
        }

        public List<KeyValuePair<string, string>> GetPromotion(int curLv, bool isShowOffset = true)
        {
            List<KeyValuePair<string, string>> changes = new List<KeyValuePair<string, string>>();
            return changes;
        }

    }
}
