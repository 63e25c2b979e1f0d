/*
 * Config row pairing a nested integer cost table with an added score value.
 */
using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// 神殿宝石升级消耗表
    /// </summary>
    public class HeroPalaceUpLevelCostConfig : Config
    {
        public readonly int[][] cost;
        public readonly int addSorce;
    }
}
