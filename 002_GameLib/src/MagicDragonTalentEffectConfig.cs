using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// 天赋效果
    /// </summary>
    public class MagicDragonTalentEffectConfig : Config
    {      
        /// <summary>
        /// 少赋效果名称
        /// </summary>
        [LangAsset]
        public readonly string name;
        /// <summary>
        /// 天赋效果Icon
        /// </summary>
        public readonly string icon;
        /// <summary>
        /// 天赋激活条件
        /// </summary>
        public readonly int openStar;
        /// <summary>
        /// 天赋效果
        /// </summary>
        [LangAsset]
        public readonly string effectDes;
        /// <summary>
        /// 属性加成
        /// </summary>
        public readonly long AttributeID;
    }
}
