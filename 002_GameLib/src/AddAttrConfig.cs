/*
 * Config row listing attribute bonuses as string tables in constant, percent and final groups,
 * with a localized description.
 */
using HonorCore.Config;

namespace GameLib
{
    public class AddAttrConfig:Config
    {
        [LangAsset]
        public readonly string desc;
        public readonly string[][] ConstantAttr;
        public readonly string[][] PercentAttr;
        public readonly string[][] FinalAddAttr;
    }
}
