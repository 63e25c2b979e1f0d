/*
 * Config row with an integer opening cost and a plain, non-LangAsset name.
 */
using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// 位置开启消耗
    /// </summary>
    public class HeroPalaceGroupConfig : Config
    {
        public readonly int openCost;
        public readonly string name;
    }
}
