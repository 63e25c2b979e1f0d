/*
 * Describes one map building kind read from config: which building it is, its per-level attribute
 * tables and its resource cost tables, and turns them into values for a given level and tile type.
 * Attribute tables are string[][] with one row per level above the default level, and each cell is
 * either a plain number or "tileType:value". GetValue resolves one cell, and GetAttrList,
 * GetTownBuildingAttr and the repair, attack speed and upgrade time helpers all build on it. Cost
 * tables hold ResourceCost ids that GetResCost expands through ResourceCostModel, mapping storage
 * goods to common resource types via TownStorageGoodsConfig and MapBuildingModel. GetDefaultLv
 * supplies the level offset used by GetValue and by the upgrade cost lookup.
 */
using System;
using System.Collections.Generic;
using HonorCore.Config;
using UnityEngine;

namespace GameLib
{
    public class MapBuildingConfig : Config
    {
        /// <summary>
        /// Groups detail types into map info categories: the defence, bow tower and storage kinds
        /// are town buildings, destroyerBuilding is a sociaty building, and any other value gives
        /// None.
        /// </summary>
        public MapInfoType MapInfoType
        {
            get
            {
                switch (MapBuildingDetailType)
                {
                    case MapBuildingDetailType.JuMa:
                    case MapBuildingDetailType.Bower:
                    case MapBuildingDetailType.LowBowTower:
                    case MapBuildingDetailType.NormalBowTower:
                    case MapBuildingDetailType.AdvancedBowTower:
                    case MapBuildingDetailType.MagicBowTower:
                    case MapBuildingDetailType.Storage:
                        return MapInfoType.TownBuilding;
                    case MapBuildingDetailType.destroyerBuilding:
                        return MapInfoType.SociatyBuilding;
                }

                return MapInfoType.None;
            }
        }

        /// <summary>
        /// Only the four bow towers and destroyerBuilding have a tile sprite; JuMa, Bower, Storage
        /// and unlisted types return TileDataType.none.
        /// </summary>
        public TileDataType SpriteId
        {
            get
            {
                switch (MapBuildingDetailType)
                {
                    case MapBuildingDetailType.LowBowTower:
                        return TileDataType.TownBuilding_LowBowTower;
                    case MapBuildingDetailType.NormalBowTower:
                        return TileDataType.TownBuilding_NormalBowTower;
                    case MapBuildingDetailType.AdvancedBowTower:
                        return TileDataType.TownBuilding_AdvancedBowTower;
                    case MapBuildingDetailType.MagicBowTower:
                        return TileDataType.TownBuilding_MagicBowTower;
                    case MapBuildingDetailType.destroyerBuilding:
                        return TileDataType.sociaty_building_1;
                }

                return TileDataType.none;
            }
        }

        /// <summary>
        /// Collects only the attributes whose tables are present and non-empty, in a fixed order
        /// from HP to CanUsedNum, each resolved by GetValue at the given level and tile type. The
        /// time tables are not included. GetValue's int.MaxValue no-match result is passed through
        /// here as it is, without the check GetTownBuildingAttr makes.
        /// </summary>
        public List<KeyValuePair<MapBuildingAttributeType, int>> GetAttrList(int _lv, TileDataType _type)
        {
            List<KeyValuePair<MapBuildingAttributeType, int>> list = new List<KeyValuePair<MapBuildingAttributeType, int>>();
            if (HP != null && HP.Length > 0)
                list.Add(new KeyValuePair<MapBuildingAttributeType, int>(MapBuildingAttributeType.HP,
                    GetValue(_lv, _type, HP)));
            if (Atk != null && Atk.Length > 0)
                list.Add(new KeyValuePair<MapBuildingAttributeType, int>(MapBuildingAttributeType.Atk,
                    GetValue(_lv, _type, Atk)));
            if (AtkSpeed != null && AtkSpeed.Length > 0)
                list.Add(new KeyValuePair<MapBuildingAttributeType, int>(MapBuildingAttributeType.AtkSpeed,
                    GetValue(_lv, _type, AtkSpeed)));
            if (Defence != null && Defence.Length > 0)
                list.Add(new KeyValuePair<MapBuildingAttributeType, int>(MapBuildingAttributeType.Defence,
                    GetValue(_lv, _type, Defence)));
            if (Area != null && Area.Length > 0)
                list.Add(
                    new KeyValuePair<MapBuildingAttributeType, int>(MapBuildingAttributeType.Area,
                        GetValue(_lv, _type, Area)));
            if (UsedTimes != null && UsedTimes.Length > 0)
                list.Add(new KeyValuePair<MapBuildingAttributeType, int>(MapBuildingAttributeType.Times,
                    GetValue(_lv, _type, UsedTimes)));
            if (CD != null && CD.Length > 0)
                list.Add(new KeyValuePair<MapBuildingAttributeType, int>(MapBuildingAttributeType.CD,
                    GetValue(_lv, _type, CD)));
            if (ForageLimit != null && ForageLimit.Length > 0)
                list.Add(new KeyValuePair<MapBuildingAttributeType, int>(MapBuildingAttributeType.ForageLimit,
                    GetValue(_lv, _type, ForageLimit)));
            if (WoodLimit != null && WoodLimit.Length > 0)
                list.Add(new KeyValuePair<MapBuildingAttributeType, int>(MapBuildingAttributeType.WoodLimit,
                    GetValue(_lv, _type, WoodLimit)));
            if (MineralLimit != null && MineralLimit.Length > 0)
                list.Add(new KeyValuePair<MapBuildingAttributeType, int>(MapBuildingAttributeType.MineralLimit,
                    GetValue(_lv, _type, MineralLimit)));
            if (IronLimit != null && IronLimit.Length > 0)
                list.Add(new KeyValuePair<MapBuildingAttributeType, int>(MapBuildingAttributeType.IronLimit,
                    GetValue(_lv, _type, IronLimit)));
            if (CityDefenceNumLimit != null && CityDefenceNumLimit.Length > 0)
                list.Add(new KeyValuePair<MapBuildingAttributeType, int>(MapBuildingAttributeType.CityDefenceNumLimit,
                    GetValue(_lv, _type, CityDefenceNumLimit)));
            if (CanUsedCityDefenceNum != null && CanUsedCityDefenceNum.Length > 0)
                list.Add(new KeyValuePair<MapBuildingAttributeType, int>(MapBuildingAttributeType.CanUsedNum,
                    GetValue(_lv, _type, CanUsedCityDefenceNum)));

            return list;
        }

        /// <summary>
        /// Picks the table for attributeType and resolves it with GetValue. Three cases throw an
        /// Exception naming the detail type, tile type and attribute: an attribute type the switch
        /// does not list, an empty table, and a tile type with no matching cell.
        /// </summary>
        public int GetTownBuildingAttr(int lv, MapBuildingAttributeType attributeType, TileDataType tileDataType = TileDataType.none)
        {
            string[][] values = null;
            switch (attributeType)
            {
                case MapBuildingAttributeType.HP:
                    values = HP;
                    break;
                case MapBuildingAttributeType.Area:
                    values = Area;
                    break;
                case MapBuildingAttributeType.Atk:
                    values = Atk;
                    break;
                case MapBuildingAttributeType.Times:
                    values = UsedTimes;
                    break;
                case MapBuildingAttributeType.CD:
                    values = CD;
                    break;
                case MapBuildingAttributeType.Defence:
                    values = Defence;
                    break;
                case MapBuildingAttributeType.ForageLimit:
                    values = ForageLimit;
                    break;
                case MapBuildingAttributeType.WoodLimit:
                    values = WoodLimit;
                    break;
                case MapBuildingAttributeType.MineralLimit:
                    values = MineralLimit;
                    break;
                case MapBuildingAttributeType.IronLimit:
                    values = IronLimit;
                    break;
                case MapBuildingAttributeType.CityDefenceNumLimit:
                    values = CityDefenceNumLimit;
                    break;
                case MapBuildingAttributeType.CanUsedNum:
                    values = CanUsedCityDefenceNum;
                    break;
                case MapBuildingAttributeType.ProductCostTime:
                    values = ProductCostTime;
                    break;
                case MapBuildingAttributeType.UpgradeTimeCost:
                    values = UpgradeTimeCost;
                    break;
                case MapBuildingAttributeType.RebuildCostTime:
                    values = RebuildTimeCost;
                    break;
            }
            if (values == null || values.Length == 0)
                throw new Exception("获取地图建筑属性错误:" + MapBuildingDetailType + "  " + tileDataType + "  " + attributeType);
            int result = GetValue(lv, tileDataType, values);
            // int.MaxValue is GetValue's no-match result, turned here into the same exception as a
            // missing table.
            if (result == int.MaxValue)
                throw new Exception("获取地图建筑属性错误:" + MapBuildingDetailType + "  " + tileDataType + "  " + attributeType);
            return result;
        }

        /// <summary>
        /// Resolves one cell of a level table. The level is shifted down by GetDefaultLv and
        /// clamped into the table, e.g. lv 5 with default level 3 reads row 2, lv 1 reads row 0,
        /// and levels past the last row reuse that row.
        /// </summary>
        private int GetValue(int lv, TileDataType tileDataType, string[][] attrs)
        {
            lv = Mathf.Clamp(lv - GetDefaultLv(tileDataType), 0, attrs.Length - 1);
            // Without a tile type the first cell of the row is taken as it is.
            if (tileDataType == TileDataType.none)
            {
                if (attrs.Length == 0)
                    return 0;
                return StringUtils.Str2Int(attrs[lv][0]);
            }

            // With a tile type, cells of the form "type:value" are matched against the tile type's
            // int value, e.g. "7:120" gives 120 for tile type 7. A cell with no colon ends the
            // scan and is returned at once, so it serves any tile type not matched before it.
            for (int i = 0; i < attrs[lv].Length; i++)
            {
                string[] attr = attrs[lv][i].Split(':');
                if (attr.Length > 1)
                {
                    if (StringUtils.Str2Int(attr[0]) == (int) tileDataType)
                        return StringUtils.Str2Int(attr[1]);
                }
                else
                {
                    return StringUtils.Str2Int(attr[0]);
                }
            }
            // No cell matched: GetTownBuildingAttr treats this int.MaxValue as a not-found marker.
            return int.MaxValue;
        }

        /// <summary>
        /// Builds a resource-to-amount map for one level. Cost ids are looked up in
        /// ResourceCostModel together with the level, and each returned pair is read as [resource
        /// id, amount].
        /// </summary>
        private Dictionary<ResType, long> GetResCost(int lv, TileDataType tileDataType, string[][] cost)
        {
            Dictionary<ResType, long> result = new Dictionary<ResType, long>();
            // Without a tile type only cost[0][0] is used as the cost id; an empty table gives an
            // empty map.
            if (tileDataType == TileDataType.none)
            {
                if (cost.Length == 0)
                    return result;
                var resConsts = ResourceCostModel.Instance.GetResourceCost(StringUtils.Str2Long(cost[0][0]), lv);
                for (int i = 0; i < resConsts.Length; i++)
                {
                    // Ids that have a TownStorageGoodsConfig are storage goods and are converted
                    // to the matching common ResType; other ids are cast straight to ResType.
                    // Amounts pass through an int cast before being stored as long.
                    if (ConfigManager.Instance.IsExistConfigFromDic<TownStorageGoodsConfig>(resConsts[i][0]))
                    {
                        var config = ConfigManager.Instance.GetConfigFromDic<TownStorageGoodsConfig>(resConsts[i][0]);
                        result.Add(MapBuildingModel.Instance.GetCommonResType(config.StorageGoodsType),
                            (int) resConsts[i][1]);
                    }
                    else
                    {
                        result.Add((ResType) resConsts[i][0], (int) resConsts[i][1]);
                    }
                }
            }
            else
            {
                // With a tile type each row is [tile type, cost id], compared with the tile type's
                // byte value. Every matching row is added, and Add throws ArgumentException if two
                // entries map to the same ResType.
                for (int i = 0; i < cost.Length; i++)
                {
                    if ((byte) tileDataType == StringUtils.Str2Int(cost[i][0]))
                    {
                        var resConsts = ResourceCostModel.Instance.GetResourceCost(StringUtils.Str2Long(cost[i][1]), lv);
                        for (int n = 0; n < resConsts.Length; n++)
                        {
                            if (ConfigManager.Instance.IsExistConfigFromDic<TownStorageGoodsConfig>(resConsts[n][0]))
                            {
                                var config =
                                    ConfigManager.Instance.GetConfigFromDic<TownStorageGoodsConfig>(resConsts[n][0]);
                                result.Add(MapBuildingModel.Instance.GetCommonResType(config.StorageGoodsType),
                                    (int) resConsts[n][1]);
                            }
                            else
                            {
                                result.Add((ResType) resConsts[n][0], (int) resConsts[n][1]);
                            }
                        }
                    }
                }
            }
            return result;
        }

        [LangAsset] public readonly string name;
        public readonly string nameKey;
        [LangAsset] public readonly string desc;
        public readonly int townBuildingType;

        /// <summary>
        /// Casts the raw townBuildingType int; an unknown number becomes an undeclared enum value,
        /// which the switches in this class send to their default result.
        /// </summary>
        public MapBuildingDetailType MapBuildingDetailType
        {
            get { return (MapBuildingDetailType) townBuildingType; }
        }

        /// <summary>
        /// Coarser grouping than MapInfoType: JuMa and Bower are city defence, the four bow towers
        /// share BowTower, Storage stays Storage, and destroyerBuilding, like any unlisted value,
        /// stays None.
        /// </summary>
        public Def.TownBuildingType TownBuildingType
        {
            get
            {
                Def.TownBuildingType townBuildingType = Def.TownBuildingType.None;
                switch (MapBuildingDetailType)
                {
                    case MapBuildingDetailType.JuMa:
                    case MapBuildingDetailType.Bower:
                        townBuildingType = Def.TownBuildingType.CityDefence;
                        break;
                    case MapBuildingDetailType.LowBowTower:
                    case MapBuildingDetailType.NormalBowTower:
                    case MapBuildingDetailType.AdvancedBowTower:
                    case MapBuildingDetailType.MagicBowTower:
                        townBuildingType = Def.TownBuildingType.BowTower;
                        break;
                    case MapBuildingDetailType.Storage:
                        townBuildingType = Def.TownBuildingType.Storage;
                        break;
                    case MapBuildingDetailType.destroyerBuilding:
                        break;
                    default:
                        break;
                }

                return townBuildingType;
            }
        }
        public readonly int effect;
        public readonly string UIIconName;
        public readonly string mapSpriteName;
        public readonly int[] destoryTimeCost;
        public readonly int openMaxLv;
        /// <summary>
        /// Either a single row whose first value is the default level, or rows of [tile type,
        /// level]; read by GetDefaultLv.
        /// </summary>
        public readonly int[][] DefaultLv;
        public readonly int[][] uvPos;
        public readonly int[] needNumber;
        public readonly int[] canDonateRes;

        /// <summary>
        /// HP divided by the RepairAllTime value at the same level, computed in float, e.g. HP 3000
        /// over 600 gives 5. HP goes through GetTownBuildingAttr and throws when it is missing,
        /// while RepairAllTime is read with GetValue directly.
        /// </summary>
        public float GetRepairRatio(int lv, TileDataType tileDataType = TileDataType.none)
        {
            return (float) GetTownBuildingAttr(lv, MapBuildingAttributeType.HP, tileDataType) /
                   GetValue(lv, tileDataType, RepairAllTime);
        }

        /// <summary>
        /// AtkSpeed is stored in tenths, e.g. a value of 15 returns 1.5.
        /// </summary>
        public float GetBowTowerAttackSpeed(int lv, TileDataType tileDataType = TileDataType.none)
        {
            return GetValue(lv, tileDataType, AtkSpeed) / 10f;
        }

        /// 字段数据配置 Start
        public readonly string[][] HP;
        public readonly string[][] Atk;
        public readonly string[][] AtkSpeed;
        public readonly string[][] Defence;
        public readonly string[][] Area;
        public readonly string[][] UsedTimes;
        public readonly string[][] CD;
        public readonly string[][] ForageLimit;
        public readonly string[][] WoodLimit;
        public readonly string[][] MineralLimit;
        public readonly string[][] IronLimit;
        public readonly string[][] CityDefenceNumLimit;
        public readonly string[][] CanUsedCityDefenceNum;
        public readonly string[][] ProductCostTime;
        /// <summary>
        /// Read only by GetRepairRatio.
        /// </summary>
        public readonly string[][] RepairAllTime;
        public readonly string[][] UpgradeTimeCost;
        public readonly string[][] RebuildTimeCost;
        /// <summary>
        /// These four cost tables hold ResourceCost ids rather than amounts and are read by
        /// GetResCost: cost[0][0] when no tile type is given, otherwise rows of [tile type, cost
        /// id].
        /// </summary>
        public readonly string[][] UpgradeCost;
        public readonly string[][] RepairResCost;
        public readonly string[][] ProductCostRes;
        public readonly string[][] RebuildCostRes;

        public Dictionary<ResType, long> GetProductCostResDic(int lv, TileDataType tileDataType = TileDataType.none)
        {
            return GetResCost(lv, tileDataType, ProductCostRes);
        }

        /// <summary>
        /// Unlike the product and rebuild costs, the upgrade cost level is taken relative to the
        /// default level, e.g. lv 4 with default level 1 asks ResourceCostModel for level 3.
        /// </summary>
        public Dictionary<ResType, long> GetUpgradeCostDic(int lv, TileDataType tileDataType = TileDataType.none)
        {
            return GetResCost(lv - GetDefaultLv(tileDataType), tileDataType, UpgradeCost);
        }

        public Dictionary<ResType, long> GetRebuildCostDic(int lv, TileDataType tileDataType = TileDataType.none)
        {
            return GetResCost(lv, tileDataType, RebuildCostRes);
        }

        /// <summary>
        /// Returns 0 when there is no DefaultLv table. With several rows it looks for the row whose
        /// first value equals the tile type's byte value and returns that row's second value; with
        /// one row, or no match, it returns DefaultLv[0][0].
        /// </summary>
        public int GetDefaultLv(TileDataType tileDataType = TileDataType.none)
        {
            if (DefaultLv == null)
                return 0;
            if (DefaultLv.Length > 1)
            {
                for (int i = 0; i < DefaultLv.Length; i++)
                {
                    if (DefaultLv[i][0] == (byte) tileDataType)
                        return DefaultLv[i][1];
                }
            }

            return DefaultLv[0][0];
        }

        /// <summary>
        /// Returns only the resource types of the repair cost, read at level 1, in the dictionary's
        /// enumeration order; the amounts are dropped.
        /// </summary>
        public long[] GetRepairCostDicId(TileDataType tileDataType = TileDataType.none)
        {
            var dic = GetResCost(1, tileDataType, RepairResCost);
            var result = new long[dic.Count];
            var enumerator = dic.GetEnumerator();
            int index = 0;
            while (enumerator.MoveNext())
            {
                var item = enumerator.Current;
                result[index] = (long) item.Key;
                index++;
            }

            return result;
        }

        /// <summary>
        /// Scales the full repair cost at this level by the share of max HP being repaired, e.g. HP
        /// 1000, repairHp 250 and a cost of 400 give 100. An absent or empty RepairResCost returns
        /// an empty map before any HP lookup.
        /// </summary>
        public Dictionary<ResType, long> GetRepairCostDic(int lv, int repairHp,
            TileDataType tileDataType = TileDataType.none)
        {
            if (RepairResCost == null || RepairResCost.Length == 0)
                return new Dictionary<ResType, long>();
            Dictionary<ResType, long> result = new Dictionary<ResType, long>();
            var dic = GetResCost(lv, tileDataType, RepairResCost);
            foreach (var VARIABLE in dic)
            {
                int hp = GetTownBuildingAttr(lv, MapBuildingAttributeType.HP, tileDataType);
                // Convert.ToInt64 rounds the float product to the nearest whole number, and halves
                // go to the even neighbour.
                result.Add(VARIABLE.Key, Convert.ToInt64((float) repairHp / hp * VARIABLE.Value));
            }

            return result;
        }

        public int GetUpgradeCostTime(int lv, TileDataType tileDataType = TileDataType.none)
        {
            // The level is clamped here to the levels the table covers, and GetValue shifts it by the default level.
            lv = Mathf.Clamp(lv, GetDefaultLv(tileDataType), GetDefaultLv(tileDataType) + UpgradeTimeCost.Length - 1);
            // For example, default level 2 with five rows limits lv to 2..6, which GetValue then
            // maps to rows 0..4.
            return GetTownBuildingAttr(lv, MapBuildingAttributeType.UpgradeTimeCost, tileDataType);
        }
        /// 字段数据配置 End

        public readonly float[] UIIconPos;
    }
}
