/*
 * Holds a ulength × vlength byte grid of tile type codes plus a sparse dictionary of background
 * sprite ids keyed by a packed (u, v). ReadFromBinary and WriteToBinary move both through one flat
 * layout: grid bytes, then a 4-byte record count, then 6-byte records. The static helpers classify
 * tile type codes, which the int overloads first cut to a byte. Other helpers build sprite and
 * material resource names from MapModel's configs and compute render sort orders from tile
 * coordinates.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using HonorCore.IO;

namespace GameLib
{
    public class TileMapData
    {
        /// <summary>
        /// Defaults of 1000 × 1000 stay until LoadDefault replaces them. Both binary methods size
        /// the grid section from these two fields.
        /// </summary>
        public int ulength=1000;
        public int vlength=1000;
        
        /// <summary>
        /// 原始数据
        /// </summary>
        public byte[] data;

        /// <summary>
        /// 土地块背景 key＝ucucvvvv    value=spriteID
        /// </summary>
        Dictionary<int, byte> tilebackSprite;
        /// <summary>
        /// 是否加载过背景
        /// </summary>
        bool isLoadBg;
        /// <summary>
        /// 背景缩略位置 放置的地块图标层
        /// </summary>
        public const int showBorderCloud = 4;
        /// <summary>
        /// 地块层
        /// </summary>
        public const int showTileOrder = 100;

        /// <summary>
        /// 背景层
        /// </summary>
        public const int backOrder = 1;

        /// <summary>
        /// 背地层
        /// </summary>
        public const int backTileOrder = 2;
        /// <summary>
        /// 水面层
        /// </summary>
        public const int waterTileOrder =3;

        /// <summary>
        /// 土地背景
        /// </summary>
        public Dictionary<int, byte> TilebackSprite
        {
            get
            {
                // Null until ReadFromBinary or WriteToBinary creates it.
                return tilebackSprite;
            }
        }
        /// <summary>
        /// 加载一个默认的地图模型
        /// </summary>
        /// <param name="ulength"></param>
        /// <param name="vlength"></param>
        public void LoadDefault(int ulength, int vlength)
        {
            // Allocates a zeroed grid, for example 1,000,000 bytes for 1000 × 1000. ReadFromBinary
            // copies into this array, so it has to exist first.
            this.data = new byte[ulength * vlength];
            this.ulength = ulength;
            this.vlength = vlength;
        }


         public bool ReadFromBinary(byte[] data)
        {
            // Input shorter than the grid is rejected and nothing is changed.
            if (data.Length < ulength * vlength)
            {
                return false;
            }
            // Copies only the grid section; the background section after it is parsed below.
            Array.Copy(data, this.data, ulength * vlength);
            // The background section is parsed only on the first successful read. Later reads
            // refresh the grid and keep the existing dictionary.
            if (isLoadBg)
            {
              return true;
            }
            // The background count sits right after the grid: for 1000 × 1000 it is at offset
            // 1,000,000 and the first 6-byte record starts at 1,000,004.
            int p = ulength * vlength;
            int count = ByteUtil.ReadInt(data, p);
            p += 4;

            tilebackSprite = new Dictionary<int, byte>(count);
            for (int i = 0; i < count; i++)
            {
                int uu = ByteUtil.ReadUnsignedShort(data, p);
                p += 2;

                int vv = ByteUtil.ReadUnsignedShort(data, p);
                p += 2;

                int spriteId = ByteUtil.ReadUnsignedShort(data, p);
                p += 2;

                // u goes into the upper 16 bits and v into the lower 16: u = 3, v = 5 gives
                // 196613. Dictionary.Add throws if the same (u, v) appears twice.
                int uv = (uu << 16) | vv;
                // The sprite id is read as 16 bits but stored as a byte, so only its low 8 bits
                // are kept.
                tilebackSprite.Add(uv, (byte)spriteId);
                 

            }
            isLoadBg = true;
            return true;
        }

         /// <summary>
        /// 序列化
        /// </summary>
        /// <returns></returns>
        public byte[] WriteToBinary()
        {
            if (tilebackSprite == null)
            {
                // An empty dictionary is written as a count of 0 with no records.
                tilebackSprite = new Dictionary<int, byte>();
            }
            /* 地块数组(1000100)+(int)地块数 + 地块
             * 地块：2+2+2=6
             */
            int size = ulength * vlength + tilebackSprite.Count * 6 + 4;
            // Grid bytes, the 4-byte count and 6 bytes per record: a 1000 × 1000 grid with 2
            // records needs 1,000,016 bytes.
            byte[] sdata = new byte[size];

            // The same layout ReadFromBinary expects, so its output can be read back.
            Array.Copy(data, 0, sdata, 0, ulength * vlength);
            
             int p = ulength * vlength;

             ByteUtil.WriteInt(tilebackSprite.Count, sdata, p);
            p += 4;

            int[] keys = new  int[tilebackSprite.Count];
            // Records are written in the dictionary's enumeration order, not sorted by position.
            tilebackSprite.Keys.CopyTo(keys, 0);
            for (int i = 0; i < keys.Length; i++)
            {
                int uv = keys[i];
                int spriteId = tilebackSprite[uv];
                // Reverses the packing: 196613 >> 16 = 3 and 196613 & 0xffff = 5.
                int u = uv >> 16;
                int v = uv & 0xffff;

                //写入bg
                ByteUtil.WriteShort((short)u, sdata, p);
                p += 2;
                ByteUtil.WriteShort((short)v, sdata, p);
                p += 2;
                // Each field is written as a 16-bit value, so a byte sprite id takes two bytes
                // here.
                ByteUtil.WriteShort((short)spriteId, sdata, p);
                p += 2;
           
            }

            return sdata;
        }

        #region  土地块读写,地块的蒙皮，土地图标，

        /// <summary>
        /// 土地地块背景
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        public byte GetTileBackSprite(int u, int v,bool islogicUV=true)
        {
            //服务器数据x 10 10
            if (!islogicUV)
            {
               // Server coordinates are offset by 10: (12, 15) becomes (2, 5).
               u -= 10;
               v -= 10;
            }
            // A negative position after the shift, or no background loaded yet, gives 0. 0 is also
            // the result when no entry exists.
            if (u < 0 || v < 0 || tilebackSprite == null)
            {
                return 0;
            }
            // Same packing as ReadFromBinary: (2, 5) becomes 131077.
            int uv = (u << 16) | v;
            if (tilebackSprite.ContainsKey(uv))
            {
                return tilebackSprite[uv];
            }
            return 0;
        }

        #endregion

        /// <summary>
        /// 得到图片的名字
        /// </summary>
        /// <param name="dataType"></param>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public static string GetDataSpriteName(int dataType, int u=0,int v=0,bool isLogic=true)
        {
            // The int is cut to its low byte before the enum cast.
            TileDataType type=(TileDataType)((byte)dataType);
            StringBuilder sb = new StringBuilder();
            if (!isLogic)//服务器坐标默认10 10 地
              {
                    u -= 10;
                    v -= 10;
              }
            
            // The terrain is looked up before the config check, so it is queried even when no
            // config exists.
            int terrain = MapModel.Instance.GetTerrainForUV(u, v,isLogic);

            if (MapModel.Instance.TileMapDataConfigDic.ContainsKey(dataType))
            {
                TileMapDataConfig config = MapModel.Instance.TileMapDataConfigDic[dataType];
                // borderCloud uses the config name alone, with no terrain prefix.
                if (type == TileDataType.borderCloud)
                {
                    sb.Append(config.showSpriteName);
                    return sb.ToString();
                }
                // Gives "<terrain string>_<showSpriteName>"; a type without config gives an empty
                // string.
                sb.Append(MapUtils.GetTerrainStr(terrain)).Append("_").Append(config.showSpriteName);
            }
            return sb.ToString();
        }
        /// <summary>
        /// 得到图片的名字
        /// </summary>
        /// <param name="dataType"></param>
        /// <param name="_terrainype"></param>
        /// <returns></returns>
        public static string GetDataSpriteNameByTerrainType(int dataType, int _terrainype)
        {
            TileDataType type = (TileDataType)((byte)dataType);
            StringBuilder sb = new StringBuilder();

            if (MapModel.Instance.TileMapDataConfigDic.ContainsKey(dataType))
            {
                TileMapDataConfig config = MapModel.Instance.TileMapDataConfigDic[dataType];
                if (type == TileDataType.borderCloud)
                {
                    sb.Append(config.showSpriteName);
                    return sb.ToString();
                }
                // Same naming as the coordinate overload, but the terrain type comes from the
                // caller.
                sb.Append(MapUtils.GetTerrainStr(_terrainype)).Append("_").Append(config.showSpriteName);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 得到图片的名字
        /// </summary>
        /// <param name="_config"></param>
        /// <param name="dataType"></param>
        /// <param name="_terrainype"></param>
        /// <returns></returns>
        public static string GetDataSpriteNameByTerrainType(TileMapDataConfig _config, int dataType, int _terrainype)
        {
            TileDataType type = (TileDataType)((byte)dataType);
            StringBuilder sb = new StringBuilder();
            // Uses the given config directly, with no dictionary lookup.
            if (type == TileDataType.borderCloud)
            {
                sb.Append(_config.showSpriteName);
                return sb.ToString();
            }
            sb.Append(MapUtils.GetTerrainStr(_terrainype)).Append("_").Append(_config.showSpriteName);
            
            return sb.ToString();
        }


        /// <summary>
        /// 得到地块在 TerrainType 类型器下的曲面体显示
        /// </summary>
        /// <param name="dataType"></param>
        /// <param name="_terrainype"></param>
        /// <returns></returns>
        public static string GetDataSpriteQuadMatByTerrainType(int dataType, TerrainType _terrainype)
        {
           
            StringBuilder sb = new StringBuilder();
           
              
                if (MapModel.Instance.TileMapDataConfigDic.ContainsKey(dataType))
                {
                    TileMapDataConfig config = MapModel.Instance.TileMapDataConfigDic[dataType];
                    // Only QuadTexture tiles get a material path; other show types, and types
                    // without config, give an empty string.
                    if (config.showType != TileShowType.QuadTexture)
                    {
                        return string.Empty;
                    }
                    TerrainConfig tc = MapModel.Instance.TerrainConfigDic[(long)_terrainype];

                    // Path shape is
                    // tileResPath/materiarPath/showSpriteName/<terrain>_<showSpriteName>Mat. With
                    // parts R, M, S and terrain string T this gives "R/M/S/T_SMat".
                    sb.Append(tc.tileResPath).Append("/").Append(config.materiarPath).Append("/").Append(config.showSpriteName).Append("/").Append(MapUtils.GetTerrainStr(_terrainype)).Append("_").Append(config.showSpriteName).Append("Mat");
                    return sb.ToString();
                }
            
            return string.Empty;
        }

        /// <summary>
        /// 地块贴图资源（【美术指定的】路径）
        /// </summary>
        /// <param name="_name"></param>
        /// <param name="_terrainype"></param>
        /// <returns></returns>
        public static string GetDataSpriteQuadMatByName(string _name, TerrainType _terrainype)
        {
            StringBuilder sb = new StringBuilder();

            TerrainConfig tc = MapModel.Instance.TerrainConfigDic[(long)_terrainype];

            // Same shape with the fixed folder "quadTile" and the caller's name:
            // R/quadTile/N/T_NMat.
            sb.Append(tc.tileResPath).Append("/").Append("quadTile").Append("/").Append(_name).Append("/").Append(MapUtils.GetTerrainStr(_terrainype)).Append("_").Append(_name).Append("Mat");
            return sb.ToString();
        
        }



        /// <summary>
        /// 得到图片的名字
        /// </summary>
        /// <param name="_name"></param>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public static string GetDataSpriteName(string _name, int u, int v, bool isLogic = true)
        {
            if (!isLogic)//服务器坐标默认10 10 地
            {
                u -= 10;
                v -= 10;
            }
            // The coordinate shift happens before the terrain lookup, as in the int overload
            // above.
            int teraan = MapModel.Instance.GetTerrainForUV(u, v, isLogic);
            // Terrain string T and name N give "T_N", with no config lookup.
            return string.Format("{0}_{1}", MapUtils.GetTerrainStr(teraan), _name); 
        }

        public static int GetDataSpriteAreaSize(int type)
        {
            int size = GetDataSpriteSize(type);
            // A square footprint: showSize 3 gives 9 tiles; a type without config gives 1.
            return size * size;
        }

        public static int GetDataSpriteSize(int type)
        {
            if (MapModel.Instance.TileMapDataConfigDic.ContainsKey(type))
            {
                TileMapDataConfig config = MapModel.Instance.TileMapDataConfigDic[type];
               return config.showSize;
            }
            return 1;
        }


        public static bool IsMapBuilding(int type)
        {
            // True for any bow tower town building or for sociaty_building_1.
            return IsTownBuilding(type) || IsSociatyBuilding(type);
        }

        public static bool IsTownBuilding(int type)
        {
            TileDataType stype = (TileDataType)((byte)type);
            switch (stype)
            {
                // Only these four bow tower types count as town buildings.
                case TileDataType.TownBuilding_LowBowTower:
                case TileDataType.TownBuilding_NormalBowTower:
                case TileDataType.TownBuilding_AdvancedBowTower :
                case TileDataType.TownBuilding_MagicBowTower :
                    return true;
            }
            return false;
        }

        public static bool IsMagicBowTower(int type)
        {
            return type == (int)TileDataType.TownBuilding_MagicBowTower;
        }

        public static MapTileBuildingData GetTileBuildingData(int type)
        {
            TileDataType stype = (TileDataType)((byte)type);
            switch (stype)
            {
                // LowBowTower is not among these cases, so it, like any other type, gets a
                // MapTileTownBuildingData.
                case TileDataType.TownBuilding_NormalBowTower:
                case TileDataType.TownBuilding_AdvancedBowTower:
                case TileDataType.TownBuilding_MagicBowTower:
                    return new TileTownBuilding_BowTowerData();
            }
            return new MapTileTownBuildingData();
        }

        public static bool IsSociatyBuilding(int type)
        {
            return type == (int)TileDataType.sociaty_building_1;
        }

        public static bool IsMonstor(int type)
        {
            // The int overloads fold through byte, so 261 and 5 are classified the same.
            return IsMonstor((TileDataType)((byte)type));
        }

         public static bool IsMonstor(TileDataType type)
        {
            // Covers both monster and monsterBoss.
            return IsMonstor1(type)|| IsMonstor2(type);
        }

         public static bool IsMonstor1(int type)
         {
             return IsMonstor1((TileDataType)((byte)type));
         }

        public static  bool IsMonstor1(TileDataType type)
        {
            return type == TileDataType.monster;
        }

        public static bool IsMonstor2(int type)
        {
            return IsMonstor2((TileDataType)((byte)type));
        }

        public static  bool IsMonstor2(TileDataType type)
        {
            return type == TileDataType.monsterBoss;
        }


        /// <summary>
        /// Resource points form a contiguous enum range from liangshi_min to tiekuang_max. Adding
        /// values inside that range changes this check.
        /// </summary>
        public static bool IsConfigResPoint(int type)
        {
            // Compares the full int with no byte cast, so values above 255 are not folded into the
            // range.
            return type >= (int)TileDataType.liangshi_min && type <= (int)TileDataType.tiekuang_max;
        }

        public static bool IsRoleCity(TileDataType type)
        {
            // city_dummy_2x2 counts as a role city here and also as an empty point in IsNonePoint.
            return type == TileDataType.city_dummy_2x2 || type == TileDataType.city_Player;
        }

        public static bool IsRoleCity(int type)
        {
            return IsRoleCity((TileDataType)((byte)type));
        }

        public static int GetResLv(int type)
        {
            if (IsConfigResPoint(type))
            {
                // The level is the last decimal digit: a type of 23 inside the range gives 3, and
                // types outside the range give 0.
                return type % 10;
            }
            return 0;
        }
        public static bool IsWaterPoint(int type)
        {
            return IsWaterPoint((TileDataType)((byte)type));
        }
        public static bool IsWaterPoint(TileDataType type)
        {
            // Both bounds are inclusive, and the check depends on the enum values between them.
            return type >= TileDataType.water_min && type <= TileDataType.water_max;
        }
        public static bool IsMountainPoint(int type)
        {
            return IsMountainPoint((TileDataType)((byte)type));
        }
        public static bool IsMountainPoint(TileDataType type)
        {
            return type >= TileDataType.xiaoshan_min && type <= TileDataType.xiaoshan_max;
        }

        public static bool IsCaodiPoint(int type)
        {
            return IsCaodiPoint((TileDataType)((byte)type));
        }

        public static bool IsCaodiPoint(TileDataType type)
        {
            return type >= TileDataType.caodi_min && type <= TileDataType.caodi_max ;
        }

        public static bool IsShuKenPoint(int type)
        {
            return IsShuKenPoint((TileDataType)((byte)type));
        }

        public static bool IsShuKenPoint(TileDataType type)
        {
            return type >= TileDataType.shuiken_min && type <= TileDataType.shuiken_max ;
        }

        public static bool IsMountain2Point(int type)
        {
            return IsMountain2Point((TileDataType)((byte)type));
        }
        public static bool IsMountain2Point(TileDataType type)
        {
            return type >= TileDataType.shanmai_min && type <= TileDataType.shanmai_max;
        }
        public static bool IsShu2Point(int type)
        {
            return IsShu2Point((TileDataType)((byte)type));
        }

        public static  bool IsShu2Point(TileDataType type)
        {
            return type >= TileDataType.shu_min && type <= TileDataType.shu_max;
        }

        public static bool IsNonePoint(int type)
        {
            return IsNonePoint((TileDataType)((byte)type));
        }
        public static bool IsNonePoint(TileDataType type)
        {
            // An empty tile or the 2x2 dummy city is treated as having nothing on it.
            return type == TileDataType.none || type == TileDataType.city_dummy_2x2;
        }

        public static bool IsPlayerCity(int type)
        {
            return IsPlayerCity((TileDataType)((byte)type));
        }
        public static bool IsPlayerCity(TileDataType type)
        {
            return type == TileDataType.city_Player;
        }
        public static bool IsMapBoss(int type)
        {
            return IsMapBoss((TileDataType)((byte)type));
        }
        public static bool IsMapBoss(TileDataType type)
        {
            return type == TileDataType.monsterBoss;
        }
        public static bool IsMapTown(int type)
        {
            return IsMapTown((TileDataType)((byte)type));
        }
        public static bool IsMapTown(TileDataType type)
        {
            // Any town size from 3x3 to 5x5; city_City and city_KingCity both count as 4x4.
            return IsMapTown3x3(type)|| IsMapTown4x4(type) || IsMapTown5x5(type);
        }

        public static bool IsMapTown3x3(int type)
        {
            return IsMapTown3x3((TileDataType)((byte)type));
        }

        public static bool IsMapTown3x3(TileDataType type)
        {
            return type == TileDataType.city_Town;
        }

        public static bool IsMapTown4x4(int type)
        {
            return IsMapTown4x4((TileDataType)((byte)type));
        }
        public static bool IsMapTown4x4(TileDataType type)
        {
            return type == TileDataType.city_City || type == TileDataType.city_KingCity;
        }

        public static bool IsMapTown5x5(int type)
        {
            return IsMapTown5x5((TileDataType)((byte)type));
        }
        public static bool IsMapTown5x5(TileDataType type)
        {
            return  type == TileDataType.city_AvalonCity;
        }

        public static bool IsShowUIIcon(int type)
        {
            // Resource points, role cities and monsters get a UI icon.
            return IsConfigResPoint(type) || IsRoleCity(type) || IsMonstor(type);
        }

        public static bool IsCanBuildCity(int type)
        {
            // A city can go only where IsNonePoint holds, which includes the dummy 2x2 city tile.
            return IsNonePoint(type);
        }

        public static MapResourseConfig GetResConfig(int type)
        {
            if (IsConfigResPoint(type))
            {
                // The tile type is used directly as the MapResourseConfig id; non-resource types
                // give null.
                return HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(type);
            }
            return null;
        }

        /// <summary>
        /// The result is the same for every city level: a player's city tile.
        /// </summary>
        public static byte GetIdForCityLv(int cityLv)
        {
            return (byte)TileDataType.city_Player;
        }

        public static string GetPalyerCityIcon(int type)
        {
            // The same name for every type.
            return "_player_manor";
        }

        public static int GetSorting(int u, int v)
        {
            // Adds the tile layer on top of the position term: u = 10, v = 4 gives 1000 - 10 + 4 +
            // 100 = 1094.
            return _GetSortingY(u, v) + showTileOrder;
        }

        public static MapInfoType GetMapInfoType(int spriteId)
        {
            // The checks run in order, so a player city is reported as role_show before the other
            // checks. The dummy 2x2 city matches none of them and gives None, as do 0 and
            // unmatched types.
            if (spriteId == 0)
            {
                return MapInfoType.None;
            }
            if (IsPlayerCity(spriteId))
            {
                return MapInfoType.role_show;
            }
            if (IsConfigResPoint(spriteId))
            {
                return MapInfoType.resource;
            }
            if (IsMonstor(spriteId))
            {
                return MapInfoType.monster;
            }
            if (IsMapTown(spriteId))
            {
                return MapInfoType.mapcity;
            }
            if(IsTownBuilding(spriteId))
            {
                return MapInfoType.TownBuilding;
            }
            return MapInfoType.None;
        }

  
        static int _GetSortingY(int u, int v)
        {
            // Order drops as u grows and rises as v grows. For u and v between 0 and 1000 the
            // result stays between 0 and 2000.
            return 1000 - u + v;
        }
    }
}
