/*
 * Config row for a growth-fund reward: a prop sid with a count, two LangAsset descriptions, and
 * integer Type and Condition values.
 */
using System;
using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// ?成基金配置
    /// </summary>
    public class GrowUpFundsConfig : Config
    {
        public readonly long propSid;
        public readonly int count;
        [LangAsset]
        public readonly string desc;
        [LangAsset]
        public readonly string DescExtra;
        public readonly int Type;
        public readonly int Condition;
    }
}
