using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// 天赋
    /// </summary>
    public class MagicDragonTalentBaseConfig: Config
    {
        /// <summary>
        /// 天赋名称
        /// </summary>
        [LangAsset]
        public readonly string name;
        /// <summary>
        /// 天赋Icon
        /// </summary>
        public readonly string icon;
        /// <summary>
        /// 天赋包含的效果
        /// </summary>
        public readonly long[] talenEffectIDs;
    }
}
