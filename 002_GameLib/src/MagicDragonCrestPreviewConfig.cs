using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// Preview of a crest at a quality level.
    /// </summary>
    public class MagicDragonCrestPreviewConfig : Config
    {
        /// <summary>
        /// 徽章ID
        /// </summary>
        public readonly long iconID;
        /// <summary>
        /// 属性
        /// </summary>
        public readonly string[] attributes;
        /// <summary>
        /// 徽章等级
        /// </summary>
        public readonly int quality;
        /// <summary>
        /// 描述
        /// </summary>
        [LangAsset]
        public readonly string des;
    }
}
