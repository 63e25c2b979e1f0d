/*
 * Computes per-resource protected, storage and overflow amounts for the warehouse from
 * WarehouseConfig rows keyed by level. The constructor loads every row once. GetConfigByLv clamps
 * the level and caches the row for the building's current level. Each getter scans that row's
 * [resource type, amount] pairs and optionally applies attribute bonuses, and GetPromotion,
 * GetStorageAndOverflow and GetOutProtectedRes combine those results.
 */
using HonorCore.Config;
using System;
using System.Collections.Generic;

namespace GameLib
{
    public class WarehouseData : BuildingItemData
    {
        private WarehouseConfig nowLvConfig;

        /// <summary>
        /// Every config row, filled once in the constructor. Lookups scan it for a row whose id
        /// equals the level.
        /// </summary>
        private List<WarehouseConfig> m_nConfigs = new List<WarehouseConfig>();

        public WarehouseData(long sid) : base(sid)
        {
            ConfigManager.Instance.GetConfigDic(m_nConfigs);
        }

        //缓存引插此处 <20240415 추가>
        public WarehouseConfig GetConfigByLv(int lv)
        {
            // Clamps high levels: with 30 rows, a request for level 35 becomes 29.
            if (lv >= m_nConfigs.Count)
            {
                lv = m_nConfigs.Count - 1;
            }
            // Only the building's current level is cached. The cache is refetched whenever the
            // cached row's id differs from the requested level.
            if (lv == LV)
            {
                if (nowLvConfig == null || nowLvConfig.id != lv)
                {
                    nowLvConfig = GetConfigById(lv);
                }
                return nowLvConfig;
            }
            return GetConfigById(lv);
        }
        private WarehouseConfig GetConfigById(int lv)
        {
            for (int i = 0; i < m_nConfigs.Count; i++)
            {
                if (m_nConfigs[i].id == lv)
                {
                    return m_nConfigs[i];
                }
            }
            // Returns null when no row has this id. The limit getters dereference the result
            // directly, so the level must exist in the config.
            return null;
        }
        /// <summary>
        /// 获得保护的数量
        /// </summary>
        /// <param name="type"></param>
        /// <returns>返回保护数量</returns>
        public long GetProtectedLimit(ResType type, int lv = -1, bool _IsAddPromotion = true)
        {
            // Only negative levels fall back to the current building level here. The storage and
            // overflow getters also treat 0 that way, so level 0 reaches the config only in this
            // method.
            if (lv < 0)
            {
                lv = BuildingManager.Inst.GetBuildingLv(BuildingSID.WareHouse);
            }

            WarehouseConfig warehouseConfig = GetConfigByLv(lv);
            // Each entry is a [resource type, amount] pair. The first match wins, and a type with
            // no entry returns 0.
            for (int i = 0; i < warehouseConfig.protectedLimit.Length; i++)
            {
                if (warehouseConfig.protectedLimit[i][0] == (int)type)
                {
                    long dfValue = warehouseConfig.protectedLimit[i][1];

                    BuildingItemData buildingData = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.WareHouse);
                    double linkRolePercent = buildingData.GetLinkRoleAddSpeedPercent();//联盟增益军资保护

                    // The bonus is the attribute-adjusted base plus base × alliance percent. For
                    // example, a base of 1000, an attribute result of 1200 and 0.1 give 1300,
                    // truncated to long when returned.
                    double dValue = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(dfValue, new List<AddAttrType> { AddAttrType.WareHorse_Protect, AddAttrType.SociatyArmy_Player_Warehouse })
                        + dfValue * linkRolePercent; //科技影响

                    // When _IsAddPromotion is false, the computed bonus is discarded and the base
                    // amount is returned.
                    double finalValue = _IsAddPromotion ? dValue : dfValue;
                    return (long)finalValue;
                }
            }

            return 0;
        }

        public List<KeyValuePair<string, string>> GetPromotion(int curLv, bool isAddPromotion, bool isShowOffset)
        {
            List<KeyValuePair<string, string>> promotion = new List<KeyValuePair<string, string>>();

            // Skips enum value 0 and breaks after the first type it processes, so only one
            // resource type yields the storage entry and the protection entry.
            foreach (int type in Enum.GetValues(typeof(WareHouseType)))
            {
                WareHouseType wareHouseType = (WareHouseType)type;
                if (type == 0)
                {
                    continue;
                }
                ResType curResType = GameUtils.TypeConvertOf(wareHouseType);

                // 仓库上限
                long storageValue = GetStorageLimit(curResType, curLv, isAddPromotion);
                // With isShowOffset, the entry shows the gain to the next level: 5000 now and 6000
                // next gives "+1000".
                promotion.Add(new KeyValuePair<string, string>(Lang.get("BuildingUpgrade_WarehouseDisplay_1"), isShowOffset ? "+" + (GetStorageLimit(curResType, curLv + 1, isAddPromotion) - storageValue) : storageValue.ToString()));

                // 保护上限
                long protectedValue = GetProtectedLimit(curResType, curLv, isAddPromotion);
                promotion.Add(new KeyValuePair<string, string>(Lang.get("BuildingUpgrade_WarehouseDisplay_2"), isShowOffset ? "+" + (GetProtectedLimit(curResType, curLv + 1, isAddPromotion) - protectedValue) : protectedValue.ToString()));

                break;
            }
            return promotion;
        }
        /// <summary>
        /// 获得存储上限
        /// </summary>
        /// <param name="type"></param>
        /// <returns>返回存储上限</returns>
        public long GetStorageLimit(ResType type, int lv = -1, bool _IsAddPromotion = true)
        {
            if (lv < 1)
            {
                lv = BuildingManager.Inst.GetBuildingLv(BuildingSID.WareHouse);
            }
            WarehouseConfig warehouseConfig = GetConfigByLv(lv);
            for (int i = 0; i < warehouseConfig.storageLimit.Length; i++)
            {
                if (warehouseConfig.storageLimit[i][0] == (int)type)
                {
                    long dfValue = warehouseConfig.storageLimit[i][1];
                    // Storage applies only the WareHorse_Storage attribute.
                    double dValue = _IsAddPromotion ? AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(dfValue, AddAttrType.WareHorse_Storage) : dfValue;
                    return (long)dValue;
                }
            }

            return 0;
        }

        /// <summary>
        /// 获得溢出的数量
        /// </summary>
        /// <param name="type"></param>
        /// <returns>返回溢出的数量</returns>
        public long GetOverFlow(ResType type, int lv = -1, bool _IsAddPromotion = true)
        {
            if (lv < 1)
            {
                lv = BuildingManager.Inst.GetBuildingLv(BuildingSID.WareHouse);
            }
            WarehouseConfig warehouseConfig = GetConfigByLv(lv);
            for (int i = 0; i < warehouseConfig.overFlow.Length; i++)
            {
                if (warehouseConfig.overFlow[i][0] == (int)type)
                {
                    long dfValue = warehouseConfig.overFlow[i][1];
                    // Overflow applies the same WareHorse_Storage attribute as storage.
                    double dValue = _IsAddPromotion ? AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(dfValue, AddAttrType.WareHorse_Storage) : dfValue;

                    return (long)dValue;
                }
            }

            return 0;
        }

        /// <summary>
        /// 仓库+溢出资源数
        /// </summary>
        public long GetStorageAndOverflow(ResType type, int lv = -1, bool _IsAddPromotion = true)
        {
            long storage = GetStorageLimit(type, lv, _IsAddPromotion);
            long overflow = GetOverFlow(type, lv, _IsAddPromotion);
            return storage + overflow;
        }

        /// <summary>
        /// 获得掉出保护上限的资源数
        /// </summary>
        /// <param name="type"></param>
        /// <returns>返回保护上限值</returns>
        public long GetOutProtectedRes(ResType type)
        {
            long count = PlayerModel.Inst.GetCoinCount(type) - GetProtectedLimit(type);
            // Clamps to 0 when the held amount is at or below the protected limit.
            count = count < 0 ? 0 : count;
            return count;
        }
        public bool IsNeedOverflowCheck(ResType type)
        {
            //获取溢出坐标
            WarehouseConfig warehouseConfig = GetConfigByLv(LV);
            if (warehouseConfig.overFlow == null || warehouseConfig.overFlow.Length <= 0)
            {
                return false;
            }
            for (int i = 0; i < warehouseConfig.overFlow.Length; i++)
            {
                if (warehouseConfig.overFlow[i][0] == (int)type)
                {
                    long dfValue = warehouseConfig.overFlow[i][1];
                    // Compares against storageLimit at the same index i, so both arrays must list
                    // resource types in the same order.
                    return dfValue >= warehouseConfig.storageLimit[i][1];
                }
            }
            return false;
        }

    }
}
