/*
 * Holds a town storage building's contents: one counter per storage goods type, the daily resource
 * count and its limit, and the storage goods configs keyed by type. The constructor fills all of
 * these from the config tables, so a counter exists for every goods type before any lookup.
 */
using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;

namespace GameLib
{
    public class TileTownBuilding_StorageData : MapTileTownBuildingData
    {
        public Dictionary<TownStorageGoodsType, int> CurStorageResNumDic; 
        public Dictionary<TownStorageGoodsType, TownStorageGoodsConfig> AllStorageGoodsConfigs;
        public int CurResDayNum;
        public int CurResDayLimitNum;

        public TileTownBuilding_StorageData()
        {
            this.CurResDayNum = 0;
            // The daily limit is read from global config entry 118 as a string and converted to
            // int.
            this.CurResDayLimitNum = StringUtils.Str2Int(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(118).value);

            CurStorageResNumDic = new Dictionary<TownStorageGoodsType, int>();
            // Seeding every enum value with 0 lets readers such as the city-defence production
            // check index this dictionary without a missing-key case.
            foreach (TownStorageGoodsType storageType in Enum.GetValues(typeof(TownStorageGoodsType)))
            {
                CurStorageResNumDic.Add(storageType, 0);
            }

            this.AllStorageGoodsConfigs = new Dictionary<TownStorageGoodsType, TownStorageGoodsConfig>();
            var ids = ConfigManager.Instance.GetConfigSidDic<TownStorageGoodsConfig>();
            for (int i = 0; i < ids.LongLength; ++i)
            {
                TownStorageGoodsConfig config = ConfigManager.Instance.GetConfigFromDic<TownStorageGoodsConfig>(ids[i]);
                // A key that is already present with a null value is replaced; otherwise Add is
                // used, which throws ArgumentException when two configs share a goods type.
                if (this.AllStorageGoodsConfigs.ContainsKey(config.StorageGoodsType) && this.AllStorageGoodsConfigs[config.StorageGoodsType] == null)
                {
                    this.AllStorageGoodsConfigs[config.StorageGoodsType] = config;
                }
                else
                {
                    this.AllStorageGoodsConfigs.Add(config.StorageGoodsType, config);
                }
            }
        }
    }
}
