/*
 * Describes a technology row whose per-level cost is stored as text and parsed only when asked
 * for. GetCostByLv reads cost[lv] and splits each "type:amount" entry into a two-int array. It
 * keeps the result in the private costlv dictionary, so later calls for the same level return the
 * cached arrays without parsing again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// 科技配置表
    /// </summary>
    public class TechnologyConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 科技名称
        /// </summary>
        [HonorCore.Config.LangAsset]
        public readonly string name;

        /// <summary>
        /// 科技描述
        /// </summary>
        [HonorCore.Config.LangAsset]
        public readonly string desc;
        /// <summary>
        /// 科技图标
        /// </summary>
        public readonly string icon;

        /// <summary>
        /// 科技分类 统筹、采集、作战、野和、兵法
        /// </summary>
        public readonly int technologyTreeType;

        /// <summary>
        /// 开启等级限制
        /// </summary>
        public readonly int[] lvLimit;

        /// <summary>
        /// 研究科技所需资源  [[资源类型ResType，资源数量]，]
        /// </summary>
        public readonly string[][] cost;

        /// <summary>
        /// 研究科技所需时间
        /// </summary>
        public readonly int[] time;

        /// <summary>
        /// 科技等级描述
        /// </summary>
        [HonorCore.Config.LangAsset]
        public readonly string lvDesc;

        /// <summary>
        /// 科技对应的属性加成ID
        /// </summary>
        public readonly long attr;

        /// <summary>
        /// //是否影响战力计算
        /// </summary>
        public readonly bool ifChangeFightValue;

        /// <summary>
        /// 科技最大等级
        /// </summary>
        public readonly int maxLv;


        public readonly int technologyType;
        public readonly int[][] lastTechIds;
        public readonly int[] nextTechIds;

        public TechnologyTreeType Type
        {
            get { return (TechnologyTreeType)technologyTreeType; }
        }

        /// <summary>
        /// Null until the first GetCostByLv call, then filled one level at a time and never cleared
        /// for the life of the row.
        /// </summary>
        private Dictionary<int, int[][]> costlv;

        public int[][] GetCostByLv(int lv)
        {
            if (costlv == null || !costlv.ContainsKey(lv))
            {
                // lv indexes cost directly, so it must lie in the range 0 to cost.Length-1. An
                // out-of-range value throws before the cache is touched.
                string[] tmpStr = cost[lv];
                if (costlv == null)
                {
                    costlv = new Dictionary<int, int[][]> { { lv, new int[tmpStr.Length][] } };
                }
                else if (!costlv.ContainsKey(lv))
                {
                    costlv.Add(lv, new int[tmpStr.Length][]);
                }
                for (int i = 0, m = tmpStr.Length; i < m; i++)
                {
                    // Each entry is read as type:amount with StringUtils.Str2Int, so "3:500"
                    // becomes [3, 500]. Parts after a second ':' are ignored.
                    string[] str = tmpStr[i].Split(':');
                    costlv[lv][i] = new int[2];
                    costlv[lv][i][0] = StringUtils.Str2Int(str[0]);
                    costlv[lv][i][1] = StringUtils.Str2Int(str[1]);
                }
            }
            // The cached jagged array itself is returned, so any edits a caller makes to it show
            // up in later calls for that level.
            return costlv[lv];
        }
    }
}
