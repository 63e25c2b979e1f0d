/*
 * Config row giving the rewards for one star tier of a chapter, keyed by chapter id.
 */
using HonorCore.Config;
namespace GameLib
{
    public class ChapterStarAwardsConfig:Config
    {
        public readonly long chapterId;
        public readonly string gear;
        public readonly string starNum;
        public readonly long[][] awards;
    }
}
