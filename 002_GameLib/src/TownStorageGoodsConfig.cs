/*
 * Config row for one kind of town storage goods. StorageGoodsType casts the stored type int, and
 * MapBuildingConfig.GetResCost looks this config up to map cost ids to common resource types.
 */
using HonorCore.Config;

namespace GameLib
{
    public class TownStorageGoodsConfig:Config
    {
        public readonly int type;
        [LangAsset]
        public readonly string name;

        public TownStorageGoodsType StorageGoodsType
        {
            get { return (TownStorageGoodsType) type; }
        }
    }
}
