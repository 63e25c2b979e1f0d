using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// The four attribute groups of a dragon, each a list of string rows.
    /// </summary>
    public class MagicDragonAttributeConfig : Config
    {
        /// <summary>
        /// 力量属性
        /// </summary>
        public readonly string[][] DragonPowers;
        /// <summary>
        /// 体魄属性
        /// </summary>
        public readonly string[][] DragonBody;
        /// <summary>
        /// 智慧属性
        /// </summary>
        public readonly string[][] DragonWisdom;
        /// <summary>
        /// 意志属性
        /// </summary>
        public readonly string[][] DragonWill;
    }
}
