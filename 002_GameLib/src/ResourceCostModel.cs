using System.Collections.Generic;
using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// Upgrade costs by level from the ResourceCost table: row lv-1 of ResourceS is the cost of
    /// level lv as [sid, count, sid, count, ...].
    /// </summary>
    public class ResourceCostModel : ModelBase
    {
        private static ResourceCostModel instance;

        public static ResourceCostModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ResourceCostModel();
                }
                return instance;
            }
        }

        private Dictionary<long, long[][][]> m_costDic = new Dictionary<long, long[][][]>();

        /// <summary>
        /// Reads every ResourceCost row once the table is imported.
        /// </summary>
        public void Init()
        {
            m_costDic.Clear();
            List<ResourceCost> configs = new List<ResourceCost>();
            ConfigManager.Instance.GetConfigDic<ResourceCost>(configs);
            for (int i = 0; i < configs.Count; i++)
            {
                string[][] rows = configs[i].ResourceS ?? new string[0][];
                long[][][] levels = new long[rows.Length][][];
                for (int lv = 0; lv < rows.Length; lv++)
                {
                    levels[lv] = new long[rows[lv].Length / 2][];
                    for (int j = 0; j < levels[lv].Length; j++)
                    {
                        levels[lv][j] = new long[] { StringUtils.Str2Long(rows[lv][j * 2]), StringUtils.Str2Long(rows[lv][j * 2 + 1]) };
                    }
                }
                m_costDic[configs[i].id] = levels;
            }
        }

        /// <summary>
        /// The cost rows [sid, count] of the level; none for an unknown id or level.
        /// </summary>
        public long[][] GetResourceCost(long id, int lv)
        {
            long[][][] levels;
            if (!m_costDic.TryGetValue(id, out levels) || lv < 1 || lv > levels.Length)
            {
                return new long[0][];
            }
            return levels[lv - 1];
        }
    }
}
