/*
 * Config row for a world-map town: display and level data, defense powers, its UVCoord tile,
 * attack conditions, outputs, specialties and per-level occupy awards. Derived properties classify
 * the town from mapShowType and atkCondition, read its display size from MapModel's
 * TileMapDataConfig table, and resolve specialty shop goods through ConfigManager. Static helpers
 * convert a packed int position to UV coordinates with MapUtils and find the town whose UVCoord
 * matches it exactly, using a lazily built static list of all rows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// 城池配置信息
    /// </summary>
    public class MapAreaTownConfig : Config
    {
        [LangAsset]
        public readonly string name;

        public readonly string nameKey;
        /// <summary>
        /// 描述
        /// </summary>
        [LangAsset]
        public readonly string desc;
        /// <summary>
        /// 显示模型
        /// </summary>
        public readonly int mapShowType;
        /// <summary>
        /// 城池等级最小值
        /// </summary>
        public readonly int minlevel;
        /// <summary>
        /// 城池等级最大值
        /// </summary>
        public readonly int maxlevel;
        /// <summary>
        /// 默认城防守军战力
        /// </summary>
        public readonly int Power;
        /// <summary>
        /// 攻击城池战力
        /// </summary>
        public readonly int AttackTownPower;
        /// <summary>
        /// 所属区域Id
        /// </summary>
        public readonly int townAreaId;
        /// <summary>
        /// 坐标偏移
        /// </summary>
        public readonly int[] UVCoord;
        /// <summary>
        /// 城池头像
        /// </summary>
        public readonly string cityIcon;
        /// <summary>
        /// 刷新城防守军时间 
        /// </summary>
        public readonly int refreshDefArmyTime;
        /// <summary>
        /// 收取城内资源加成
        /// </summary>
        public readonly int colSpeedBenefit;
        /// <summary>
        /// 第一排名字偏移
        /// </summary>
        public readonly int[] FstNameOffSet;
        /// <summary>
        /// 第二排名字偏移
        /// </summary>
        public readonly int[] ScdNameOffSet;
        /// <summary>
        /// 可占领城池条件
        /// </summary>
        public readonly long[] atkCondition;
        /// <summary>
        /// 扎营证则城池军队等级
        /// </summary>
        public readonly int atkArmyGroupLv;
        public readonly string HeadPortrait;

        public long[] townSpecialtyItem
        {
            // Builds a new array on each read. Every townSpecialty sid is looked up as a
            // ShopGoodsConfig and its goodsId taken, in index order.
            get
            {
                long[] items = new long[townSpecialty.Length];
                for (int i = 0; i < townSpecialty.Length; i++)
                {
                    items[i] = ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(townSpecialty[i]).goodsId;
                }
                return items;
            }
        }




        public int TownPosInt
        {
            // Packs the first two UVCoord values with MapUtils.UVToInt; the static lookups below
            // go the other way with MapUtils.IntToUV.
            get { return MapUtils.UVToInt(UVCoord[0], UVCoord[1]); }
        }

        /// <summary>
        /// 是否是据点
        /// </summary>
        public bool IsAreaTown
        {
            get { return atkCondition.Length != 0; }
        }
        //是否是大本营
        public bool IsCapital
        {
            get
            {
                // False only for mapShowType 252, the value CityType maps to SmallTown. Every
                // other value, including those CityType maps to None, counts as true.
                return !(mapShowType == 252);
            }
        }

        /// <summary>
        /// 每次停留相隔多久
        /// </summary>
        public readonly int OnceFightingTime;

        /// <summary>
        /// 名称线方向
        /// </summary>
        public readonly bool NameLineDirection;

        /// <summary>
        /// 第一次探索刷新时间
        /// </summary>
        public readonly int exploreFirstRefreshTime;
        /// <summary>
        /// 探索刷新时间
        /// </summary>
        public readonly int exploreRefreshTime;
        /// <summary>
        /// 刷新粮仓产出积分
        /// </summary>
        public readonly int LastScoreOfGranary;

        /// <summary>
        /// 产出
        /// </summary>
        public readonly long[] output;

        /// <summary>
        /// 稀有产出描述
        /// </summary>
        public readonly string outdescribe;

        /// <summary>
        /// 特产
        /// </summary>
        public readonly long[] townSpecialty;

        /// <summary>
        /// 是否单人攻占
        /// </summary>
        public readonly int SingleAttack;

        /// <summary>
        /// 组队攻占队伍id
        /// </summary>
        public readonly long TeamId;

        /// <summary>
        /// 占领奖励
        /// </summary>
        public readonly string[][] OccupyAward;

        /// <summary>
        /// Only an exact value of 1 counts here; IsTeamAttack likewise requires a positive TeamId.
        /// </summary>
        public bool IsSingleAttack { get { return SingleAttack == 1; } }

        public bool IsTeamAttack { get { return TeamId > 0; } }

        public int type
        {
            get 
            {
                // Reads the display size from MapModel.Instance.TileMapDataConfigDic by
                // mapShowType and returns 0 when that key is missing.
                if (MapModel.Instance.TileMapDataConfigDic.ContainsKey(mapShowType))
                {
                    TileMapDataConfig tileMapDataConfigDic = MapModel.Instance.TileMapDataConfigDic[mapShowType];
                    return tileMapDataConfigDic.showSize;
                }
                return 0;
            }
        }

        public TownScopeType CityType
        {
            get
            {
                switch (mapShowType)
                {
                    case 252: return TownScopeType.SmallTown;
                    case 253: return TownScopeType.MediumTown;
                    case 251: return TownScopeType.BigCity;
                    case 254: return TownScopeType.ImperialCapital;
                    default: return TownScopeType.None;
                }
            }
        }

        /// <summary>
        /// 获取占领奖励
        /// </summary>
        public List<ItemData> GetOccupyAwardByLv(int lv)
        {
            List<ItemData> list = new List<ItemData>();
            // Clamps lv to the row range: with three rows, lv 5 reads row 2 and lv -1 reads row 0.
            // OccupyAward needs at least one row.
            lv = Mathf.Clamp(lv, 0, OccupyAward.Length-1);
            foreach (string s in OccupyAward[lv])
            {
                // Each entry is "sid,count". For example, "1001,5" becomes an item with sid 1001
                // and count 5, made by ItemData.GetNewItemData with null as its middle argument.
                string[] item = s.Split(',');
                list.Add(ItemData.GetNewItemData(StringUtils.Str2Long(item[0]), null, StringUtils.Str2Int(item[1])));
            }
            return list;
        }

        /// <summary>
        /// Shared list of all town rows, created on the first lookup and reused afterwards without
        /// reloading.
        /// </summary>
        private static List<MapAreaTownConfig> configArray = null;
        public static MapAreaTownConfig GetMapAreaTownConfigByVec(Vector2 pos)
        {
            if (configArray == null)
            {
                configArray = new List<MapAreaTownConfig>();
                ConfigManager.Instance.GetConfigDic(configArray);
            }
            // Linear scan for the first row whose UVCoord equals pos exactly. A position elsewhere
            // inside a larger town does not match, and no match returns null.
            for (int i = 0; i < configArray.Count; i++)
            {
                MapAreaTownConfig config = configArray[i];
                if (config.UVCoord[0] == pos.x && config.UVCoord[1] == pos.y)
                {
                    return config;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the id of the town at the packed position, or 0 when no town is found there.
        /// </summary>
        public static long GetMapTownSidByPos(int pos)
        {
            Vector2 vector = MapUtils.IntToUV(pos);
            MapAreaTownConfig config = GetMapAreaTownConfigByVec(vector);
            if (config != null)
                return config.id;
            return 0;
        }

        /// <summary>
        /// Returns the town's type, or 1 when no town is found. A found town whose mapShowType is
        /// missing from the tile table gives 0.
        /// </summary>
        public static int GetMapTownSizeByPos(int pos)
        {
            Vector2 vector = MapUtils.IntToUV(pos);
            MapAreaTownConfig config = GetMapAreaTownConfigByVec(vector);
            if (config != null)
                return config.type;
            return 1;
        }

        public static MapAreaTownConfig GetMapTownConfigByPos(int pos)
        {
            Vector2 vector = MapUtils.IntToUV(pos);
            return GetMapAreaTownConfigByVec(vector);
        }

        /// <summary>
        /// Skips entry 0 of atkCondition and treats entries from index 1 on as town sids, returning
        /// their names in order. Fewer than two entries give null.
        /// </summary>
        public string[] GetConditionName()
        {
            if (atkCondition.Length <= 1) return null;
            string[] townNames = new string[atkCondition.Length-1];
            for (int i = 1; i < atkCondition.Length; i++)
            {
                long sid = atkCondition[i];
                MapAreaTownConfig config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(sid);
                townNames[i-1] = config.name;
            }
            return townNames;
        }
    }
}
