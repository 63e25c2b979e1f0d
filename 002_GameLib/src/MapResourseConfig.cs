/*
 * Config row for a map resource point. ResType is taken from the first element of output, so
 * output must hold at least one value.
 */
using HonorCore.Config;

namespace GameLib
{
    public class MapResourseConfig : Config
    {
        /// <summary>
        /// The long output[0] is narrowed to int before the enum cast, e.g. output {3, 500} yields
        /// ResType 3.
        /// </summary>
        public ResType ResType
        {
            get { return (ResType) (int) output[0]; }
        }

        [LangAsset] public readonly string name;
        public readonly string nameKey;
        public readonly string UIIcon;
        public readonly long[] output;

        [LangAsset] public readonly string desc;

        public readonly int Lv;

        public readonly long monsterId;
        
        public readonly string HeadPortrait;

        public readonly int LvLimit;

        public readonly int sortId;

        public readonly int RecommendSoliderNum;
    }
}
