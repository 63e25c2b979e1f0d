/*
 * Config row for a map area: a LangAsset name, the contained town ids, the owning capital id and
 * its level, and a MapType value.
 */
using HonorCore.Config;

namespace GameLib
{
    public class MapAreaConfig : Config
    {
        [LangAsset]
        public readonly string name;
        ///包含的城市Id
        public readonly int[] ContainTown;
        /// 所属大本营Id
        public readonly int CapitalID;
        ///所属大本营等级
        public readonly int LV;
        /// 地图Poi
        public readonly int MapType;
    }
}
