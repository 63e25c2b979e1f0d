/*
 * Base type for world-map tile data, built by static factories that pick a subclass from a sprite
 * id, a MapInfoType or a server array, and then fill it through HandleServceData. Virtual members
 * give defaults, such as type None, an empty name, level 0, no functions and not the player's
 * guild, for subclasses to override. Area and small-town configs are looked up from the tile's
 * coordinates on first use and cached.
 */
using UnityEngine;
using HonorCore.Misc;
using HonorCore.Config;
using System.Collections.Generic;
using HonorCore;
using HonorCore.Net.Erl;

namespace GameLib
{
    public class MapTileData : TileMapData45R
    {
        /// <summary>
        /// Info id recorded by Create.
        /// </summary>
        public long InfoSid;

        /// <summary>
        /// Army state attached to the tile; CalcNowCollectCount in MapArmyData reads gather data
        /// from it.
        /// </summary>
        public MapArmyData armyData;

        /// <summary>
        /// Lazily filled caches behind GetAreaTownConfig and GetAreaSmallTownConfig.
        /// </summary>
        private MapAreaTownConfig areaTownconfig;
        private MapAreaTownConfig areaSmallTownconfig;

        protected MapTileData()
            : base()
        {
        }

        public static MapTileData Create(int u, int v, int spriteId, int infoSid)
        {
            MapTileData _Tile = CreateData(u, v, spriteId);
            // InfoSid is set only after CreateData has chosen the subclass and coordinates.
            _Tile.InfoSid = infoSid;
            return _Tile;
        }

        public static MapTileData CreateData(TileMapData45R _tile)
        {
            // Copies only position and sprite; any other data on the source tile is not carried
            // over.
            return CreateData(_tile.u, _tile.v, _tile.spriteId);
        }
        public static MapTileData CreateData(int u, int v, int spriteId, bool neefNotice = true)
        {
            MapTileData mapData = null;
            // The checks run in order and the first match decides the subclass, so a sprite id
            // matching more than one test gets the earliest branch.
            if (TileMapData.IsConfigResPoint(spriteId))
            {
                //资源点
                mapData = new MapTileResourceData();
            }
            else if (TileMapData.IsMonstor1(spriteId))
            {
                //野怪
                mapData = new MapTileMonsterData();
            }
            else if (TileMapData.IsMonstor2(spriteId))
            {
                //首领
                mapData = new MapTileMonsterBossData();
            }
            else if (TileMapData.IsPlayerCity(spriteId))
            {
                //玩家城市
                mapData = new MapTileRoleData();
            }
            else if (TileMapData.IsMapTown(spriteId))
            {
                //主城数据
                mapData = new MapTileTownData();
            }
            else if (TileMapData.IsTownBuilding(spriteId))
            {
                //建筑
                mapData = TileMapData.GetTileBuildingData(spriteId);
            }
            else if (TileMapData.IsSociatyBuilding(spriteId))
            {
                //宗门建筑
                mapData = new MapTileSocBuildingData();
            }
            else
            {
                //未定义的数据
                if (neefNotice)
                {
                    // The warning can be suppressed with neefNotice; the tile is still created as
                    // a plain MapTileData.
                    Log.Warning("未定义的数据块类型" + spriteId);
                }
                mapData = new MapTileData();
            }

            // Coordinates and sprite are assigned after construction, whichever branch was taken.
            mapData.u = u;
            mapData.v = v;
            mapData.spriteId = spriteId;

            return mapData;
        }

        /// <summary>
        /// 推送创建
        /// </summary>
        /// <param name="_type"></param>
        /// <returns></returns>
        public static MapTileData CreateData(MapInfoType _type)
        {
            switch (_type)
            {
                case MapInfoType.None:
                    return new MapTileData();
                case MapInfoType.role_show:
                    return new MapTileRoleData();
                case MapInfoType.resource:
                    return new MapTileResourceData();
                case MapInfoType.monster:
                    return new MapTileMonsterData();
                case MapInfoType.mapcity:
                    return new MapTileTownData();
                // Both boss kinds share one data class, and every TownBuilding push gets bow-tower
                // data. Unlisted types return null after a warning.
                case MapInfoType.monsterBoss:
                case MapInfoType.TeamBoss:
                    return new MapTileMonsterBossData();
                case MapInfoType.SociatyBuilding:
                    return new MapTileSocBuildingData();
                case MapInfoType.TownBuilding:
                    return new TileTownBuilding_BowTowerData();
                default:
                    Log.Warning("未定义的初始化数据块类型" + _type);
                    return null;
            }
        }

        public static MapTileData CreateData(ErlArray erlArr)
        {
            // A null array gives an empty tile.
            if (erlArr == null ||
                erlArr.Value.Length < 1)
            {
                return new MapTileData();
            }
            // Element 0 is the position string and element 1 is an info array whose first value is
            // the numeric MapInfoType.
            ErlArray infoErl = erlArr.Value[1] as ErlArray;
            MapInfoType _type = (MapInfoType)StringUtils.Str2Int(infoErl.Value[0].GetValueString());
            int posInt = StringUtils.Str2Int(erlArr.Value[0].GetValueString());
            MapTileData _tile = null;
            if (_type == MapInfoType.mapcity)
            {
                //固定数据
                _tile = CreateData(_type);
            }
            else if (_type == MapInfoType.TownBuilding)
            {
                //主城建筑数据即马上自己的
                _tile = MapModel.Instance.GetMapTileData(posInt);
            }
            else
            {
                _tile = CreateData(_type);
            }
            if (_tile == null)
            {
                // When no tile is available an empty MapTileData is returned unfilled.
                return new MapTileData();
            }
            _tile.HandleServceData(erlArr);
            return _tile;
        }

        /// <summary>
        /// 逻辑坐标
        /// </summary>
        public Vector2 LogicPos
        {
            get
            {
                // Uses base size 5; GetLogicPos lets callers choose another.
                return MapUtils.GetLogicPos(u, v, 5);
            }
        }
        public Vector2 GetLogicPos(int basesize)
        {
            return MapUtils.GetLogicPos(u, v, basesize);
        }


        /// <summary>
        /// 类型
        /// </summary>
        public virtual MapInfoType Type
        {
            get { return MapInfoType.None; }
        }

        /// <summary>
        /// 名字
        /// </summary>
        public virtual string Name
        {
            get { return ""; }
        }

        /// <summary>
        /// 等级
        /// </summary>
        public virtual int Lv
        {
            get { return 0; }
        }
        /// <summary>
        /// UI资源路径，没有该图片
        /// </summary>
        public virtual string UIIconPath
        {
            // Terrain icon path with a "_null" suffix, used when a tile has no image of its own.
            get { return MapModel.Instance.GetIconPath(TreeainType) + "_null"; }
        }


        /// <summary>
        /// 所有者sid
        /// </summary>
        public long GetAreaTownSid
        {
            get
            {
                // 0 stands for a tile outside any area town.
                if (GetAreaTownConfig == null)
                {
                    return 0;
                }
                return GetAreaTownConfig.id;
            }
        }

        /// <summary>
        /// 这个值禁止直接调去
        /// </summary>
        public MapAreaTownConfig GetAreaTownConfig
        {
            get
            {
                if (areaTownconfig == null)
                {
                    // Only a non-null result is cached; a tile with no area town is looked up
                    // again on every access.
                    areaTownconfig = MapModel.Instance.GetUVFromMapAreaTown(u, v);
                }
                return areaTownconfig;
            }
        }

        /// <summary>
        /// 所有者sid
        /// </summary>
        public long GetSmallTownSid
        {
            get
            {
                if (GetAreaSmallTownConfig == null)
                {
                    return 0;
                }
                return GetAreaSmallTownConfig.id;
            }
        }

        /// <summary>
        /// 这个值禁止直接调去
        /// </summary>
        public MapAreaTownConfig GetAreaSmallTownConfig
        {
            get
            {
                if (areaSmallTownconfig == null)
                {
                    // Same caching rule as GetAreaTownConfig, using the small-town lookup.
                    areaSmallTownconfig = MapModel.Instance.GetUVFromMapAreaInSmallTown(u, v);
                }
                return areaSmallTownconfig;
            }
        }

        /// <summary>
        /// 应答有这个数据的
        /// </summary>
        /// <param name="arr"></param>
        public virtual void HandleServceData(ErlArray arr)
        {
            // The base version reads only the position string in element 0 and stores it as u and
            // v.
            Vector2 uv = MapUtils.StrToUV(arr.Value[0].GetValueString());
            this.u = (int)uv.x;
            this.v = (int)uv.y;
        }



        public virtual List<PlayerMapFunc> GetTileFuncList(int _u, int _v)
        {
            return new List<PlayerMapFunc>();
        }

        public virtual bool UseMapTileFunction(MapTileView mapView, PlayerMapFunc type, params object[] args)
        {
            return true;
        }


        public virtual bool IsMySociatyData
        {
            get
            {
                return false;
            }
        }

        public virtual long GetTeamSampleConfigSid()
        {
            return 0;
        }

        protected TeamSampleConfig m_TeamConfig;
        public virtual TeamSampleConfig TeamConfig
        {
            get
            {
                // Null unless something assigns m_TeamConfig.
                return m_TeamConfig;
            }
        }

    }

}
