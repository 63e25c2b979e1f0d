/*
 * Config row for an official rank: name and icon, the level and feat needed, a maximum count,
 * awards, attribute rows and whether the fight value changes; it holds data only.
 */
using HonorCore.Config;

namespace GameLib
{
    public class OfficialConfig : Config
    {
        [LangAsset]
        public readonly string name;
        public readonly string icon;
        public readonly int needLv;
        public readonly int needFeat;
        public readonly int maxNum;
        public readonly int subFeat;

        public readonly long[][] award;
        public readonly long[][] firstAward;
        public readonly string[][] attr;
        public readonly bool ifChangeFightValue;
    }
}
