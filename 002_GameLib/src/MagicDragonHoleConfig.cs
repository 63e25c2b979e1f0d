/*
 * Config row for a magic dragon hole. It holds a LangAsset name and description, image and search
 * icon paths, a challenge cap, a consumed item sid, a Def.ShopType value, a team sample id and a
 * rank display limit.
 */
using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly.
    /// </summary>
    class MagicDragonHoleConfig : Config
    {
        [LangAsset]
        public readonly string name;
        [LangAsset]
        public readonly string desc;
        public readonly string imagePath;
        /// <summary>
        /// 最大挑战次数
        /// </summary>
        public readonly int maxChallengeNum;
        /// <summary>
        /// 洞天秘境消耗的道具id
        /// </summary>
        public readonly int magicPotSid;
        /// <summary>
        /// 道具产出消耗
        /// </summary>
        public readonly Def.ShopType productionCave;
        /// <summary>
        /// 搜索图片路径
        /// </summary>
        public readonly string searchIcon;
        public readonly long teamSampleId;
        public readonly int maxRankShowNum;
    }
}
