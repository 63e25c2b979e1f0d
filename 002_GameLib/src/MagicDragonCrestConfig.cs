using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// Dragon crest (badge) definition.
    /// </summary>
    public class MagicDragonCrestConfig : Config
    {
        /// <summary>
        /// 徽章icon
        /// </summary>
        public readonly string icon;
        /// <summary>
        /// 徽章名称
        /// </summary>
        [LangAsset]
        public readonly string name;
        /// <summary>
        /// 徽章阶数
        /// </summary>
        public readonly int stage;
        /// <summary>
        /// 徽章属性
        /// </summary>
        public readonly string[] attributes;
        /// <summary>
        /// 徽章介绍
        /// </summary>
        [LangAsset]
        public readonly string des;
        /// <summary>
        /// 徽章类型介绍
        /// </summary>
        [LangAsset]
        public readonly string typeDes;
        /// <summary>
        /// 战斗力
        /// </summary>
        public readonly int fight;
    }
}
