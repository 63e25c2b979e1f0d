/*
 * Holds one town level's settings: int tables of attributes, string tables of upgrade resource
 * costs for the three town kinds, and donation data. Attribute tables hold either one value or
 * rows of [tile type, value], and GetTownLvAttrValue picks the value for a given tile type. The
 * two upgrade cost methods scale each configured ratio by an exp amount: one keys the result by
 * common ResType through MapBuildingModel, the other keys it by storage goods type.
 */
using HonorCore.Config;
using System;
using System.Collections.Generic;

namespace GameLib
{
    public class MapTownLvConfig : Config
    {
        public readonly int[][] Exp;
        public readonly int[][] InsideWallHP;
        public readonly int[][] OutsideWallHP;
        public readonly int[][] BarracksCapacity;
        public readonly int[][] NpcSingleFightValue;
        public readonly int[][] DefenceLimitNum;
        public readonly int[][] PatrolLimitNum;
        public readonly int[][] PatrolExpPerHour;
        public readonly int[][] GuardSize;
        public readonly string[][] TownUpgradeResCost;
        public readonly string[][] CityUpgradeResCost;
        public readonly string[][] KinCityUpgradeResCost;

        //// 捐赠 Start
        public readonly int[] DonateSids;
        //捐献路费ID
        public readonly Int64[] DonateResType;
        //捐献路费返回值
        public readonly int[] DonateResNum;
        public readonly Int64[] DonateAwardIds;
        /// 捐赠 End
        
        /// <summary>
        /// 解锁普通村庄数量限制等级
        /// </summary>
        public readonly int unlockCommonTownLimitLv;

        /// <summary>
        /// Looks up the AwardConfig whose id sits at index in DonateAwardIds and parses its award
        /// list; an index outside the array throws IndexOutOfRangeException.
        /// </summary>
        public List<AwardData> GetAwardList(int index)
        {
            return ConfigManager.Instance.GetConfigFromDic<AwardConfig>(DonateAwardIds[index]).ParseAwardDataList(false);
        }

        public int GetTownLvAttrValue(TileDataType tileDataType, TownLvAttrType attrType)
        {
            // Starts with a one-cell zero table, so an attribute type the switch does not list
            // returns 0.
            int[][] values = new int[][] { new int[1] };
            switch (attrType)
            {
                case TownLvAttrType.Exp:
                    values = Exp;
                    break;
                case TownLvAttrType.InsideWallHp:
                    values = InsideWallHP;
                    break;
                case TownLvAttrType.OutsideWallHp:
                    values = OutsideWallHP;
                    break;
                case TownLvAttrType.BarracksCapacity:
                    values = BarracksCapacity;
                    break;
                case TownLvAttrType.NpcSingleFightValue:
                    values = NpcSingleFightValue;
                    break;
                case TownLvAttrType.DefenceLimitNum:
                    values = DefenceLimitNum;
                    break;
                case TownLvAttrType.PatrolLimitNum:
                    values = PatrolLimitNum;
                    break;
                case TownLvAttrType.PatrolExpPerHour:
                    values = PatrolExpPerHour;
                    break;
                case TownLvAttrType.GuardSize:
                    values = GuardSize;
                    break;
            }

            // A table with more than one row is read as [tile type, value] rows matched against
            // the tile type's byte value, e.g. {{1,500},{2,800}} with tile type 2 gives 800. A
            // one-row table, or no match, falls back to values[0][0].
            if (values.Length > 1)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i][0] == (byte) tileDataType)
                        return values[i][1];
                }
            }

            return values[0][0];
        }

        public Dictionary<ResType, long> GetUpgradeResCost(TileDataType tileDataType, int exp)
        {
            string[][] values = null;
            Dictionary<ResType, long> result = new Dictionary<ResType, long>();
            // Only the town, city and king city tile types pick a table; any other tile type
            // leaves values null, and the loop below then throws NullReferenceException.
            switch (tileDataType)
            {
                case TileDataType.city_Town:
                    values = TownUpgradeResCost;
                    break;
                case TileDataType.city_City:
                    values = CityUpgradeResCost;
                    break;
                case TileDataType.city_KingCity:
                    values = KinCityUpgradeResCost;
                    break;
            }

            // Each row is [storage goods type, ratio], and the amount is exp times the ratio, e.g.
            // exp 200 and "1.5" gives 300, with Convert.ToInt64 rounding the float to the nearest
            // whole number. Two rows that map to the same ResType make Add throw
            // ArgumentException.
            for (int i = 0; i < values.Length; i++)
            {
                result.Add(
                    MapBuildingModel.Instance.GetCommonResType((TownStorageGoodsType) StringUtils.Str2Int(values[i][0])),
                    Convert.ToInt64(exp * StringUtils.Str2Float(values[i][1])));
            }

            return result;
        }

        /// <summary>
        /// Uses the same tables and scaling as GetUpgradeResCost but keeps the storage goods type
        /// as the key instead of mapping it through MapBuildingModel, so distinct goods types stay
        /// separate entries.
        /// </summary>
        public Dictionary<TownStorageGoodsType, long> GetUpgradeResCost_Storage(TileDataType tileDataType, int exp)
        {
            string[][] values = null;
            Dictionary<TownStorageGoodsType, long> result = new Dictionary<TownStorageGoodsType, long>();
            switch (tileDataType)
            {
                case TileDataType.city_Town:
                    values = TownUpgradeResCost;
                    break;
                case TileDataType.city_City:
                    values = CityUpgradeResCost;
                    break;
                case TileDataType.city_KingCity:
                    values = KinCityUpgradeResCost;
                    break;
            }

            for (int i = 0; i < values.Length; i++)
            {
                result.Add((TownStorageGoodsType) StringUtils.Str2Long(values[i][0]),
                    Convert.ToInt64(exp * StringUtils.Str2Float(values[i][1])));
            }

            return result;
        }
    }
}
