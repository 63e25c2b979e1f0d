/*
 * Config row for a chapter, linked to the previous and next chapters by id. It holds the name,
 * style, star thresholds, open level, required stars, icons, map position, open conditions and an
 * open flag.
 */
using HonorCore.Config;
namespace GameLib
{
    public class ChapterConfig:Config
    {
        public readonly long lastCId;

        public readonly long nextCId;

        public readonly long extId;

        [LangAsset] public readonly string name;

        public readonly string style;

        public readonly int[] StarCountArray;

        public readonly int openLevel;

        public readonly int needStarCount;

        public readonly string BackIcon;

        public readonly string icon;
        public readonly float[] localPosition;

        public readonly string[] openCon;

        public readonly bool IsOpen;
    }
}
