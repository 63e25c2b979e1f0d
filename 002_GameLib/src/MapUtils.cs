/*
 * Grid helpers for the tile map, built around a packed cell id: u and v are packed into one
 * integer, with u in the high bits and v in the low 16. The id is written as a decimal string for
 * keys and unpacked back to a Vector2. The area methods build lists of cells around or under a
 * building; the anchor is the cell with the smallest u and largest v, and cells run toward larger
 * u and smaller v. The area-type methods classify each listed cell by which of its four neighbours
 * are also listed. The remaining methods map game data to names: town tile label keys, action icon
 * names, terrain strings and night gray levels, reading the map and town models where a lookup is
 * needed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HonorCore.Misc;
using HonorCore.Config;

using Vector2 = UnityEngine.Vector2;

namespace GameLib
{
    public class MapUtils
    {
        /// <summary>
        /// Terrain names returned by the GetTerrainStr overloads; Volcano is also the fallback for
        /// any unknown terrain.
        /// </summary>
        public const string VolcanoStr = "Volcano";
        public const string IceFieldStr = "IceField";
        public const string GrasslandStr = "Grassland";

        /// <summary>
        /// u, v转换成string
        /// </summary>
        public static string UVToStr(int u, int v)
        {
            //转换为int id返回
            return UVToInt(u, v).ToString();
        }

        /// <summary>
        /// Components are cast to int, which truncates toward zero, so (3.9, 5.2) packs as (3, 5).
        /// </summary>
        public static int UVToInt(UnityEngine.Vector2 v)
        {
            // Packing is (u << 16) | v: u = 3, v = 5 gives 196608 | 5 = 196613, and UVToStr
            // returns "196613". The round trip through IntToUV holds only while v stays in
            // 0..65535, since a larger or negative v spills into the bits that hold u.
            return UVToInt((int)v.x, (int)v.y);
        }
        /// <summary>
        /// u, v转换成int
        /// </summary>
        public static int UVToInt(int u, int v)
        {
            //先把u向左移动16位，再与v做或运算
            return (u << 16) | v;
        }

        /// <summary>
        /// string转换成uv
        /// </summary>
        public static Vector2 StrToUV(string piont)
        {
            // The text is read as a long and then unpacked, so it is expected to be a decimal
            // packed id such as UVToStr produces: "196613" gives (3, 5).
            return IntToUV(StringUtils.Str2Long(piont));
        }

        /// <summary>
        /// int转换成uv
        /// </summary>
        public static Vector2 IntToUV(long piont)
        {
            Vector2 v;
            v = new Vector2();
            // The shift is arithmetic on a long, so a negative packed id yields a negative x. The
            // mask keeps y in 0..65535. Example: 196613 >> 16 = 3 and 196613 & 0xFFFF = 5.
            long nPoint = piont;
            //由于u的值在前16进制位上，所以我们可以直接转移nPoint获取u的值
            v.x = nPoint >> 16;
            //v的值在低16位上，与0xFFFF做与运算得到v的值
            v.y = nPoint & 0xFFFF;
            return v;
        }
        /// <summary>
        /// 通过u，v 获取逻辑坐标系
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public static Vector2 GetLogicPos(int u, int v, int mapLogicSize = 5)
        {
            // Groups cells into blocks of mapLogicSize per axis, numbered from 1. With the default
            // 5, u = 1..5 gives 1, u = 6 gives 2, and v = 12 gives 11 / 5 + 1 = 3. Integer
            // division truncates toward zero, so u = 0 also lands in block 1. A mapLogicSize of
            // zero throws DivideByZeroException.
            return new Vector2(
            (u - 1) / mapLogicSize + 1,//x
            (v - 1) / mapLogicSize + 1);//y
        }

        /// <summary>
        /// 根据u,v坐标获取矩形区域的坐标
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <param name="areaSize">范围 默认为1 范围需要 上下左右吧所有的方块都包含进去 例如 selfSize = 3 那么isSelf的为矩形 3 x 3</param>
        /// <param name="needSelfPos">返回结果是否需要自己的坐标</param>
        /// <returns></returns>
        public static List<Vector2> GetMapInfoAreaVector2PosList(int u, int v, int areaSize, int selfSize = 1, bool needSelfPos = true)
        {
            // The building covers a selfSize by selfSize square with its corner at (u, v),
            // spanning u..u+selfSize-1 and v-selfSize+1..v. The result is the ring of width
            // areaSize around that square, followed by the square itself when needSelfPos is set.
            // For u = v = 10 with areaSize 1 and selfSize 1, that is the eight cells from (9, 9)
            // to (11, 11) and then (10, 10). With selfSize 2 the ring has 4 * 4 - 4 = 12 cells.
            List<Vector2> _list = new List<Vector2>();
            Vector2 _tempkey = Vector2.zero;

            // Adds a cell unless an equal Vector2 is already listed. Exists scans the whole list,
            // so building the area costs time quadratic in its size. Exists runs at once, so the
            // captured _tempkey always holds the cell just built.
            CallBack<int, int> HanderAreaPos = (_u, _v) =>
            {
                _tempkey = new Vector2(_u, _v);
                if (!_list.Exists(value => value == _tempkey))
                {
                    _list.Add(_tempkey);
                }
            };
            int u_temp, v_temp;
            // Each pass of i adds one more layer outward. The first inner loop adds four areaSize
            // by areaSize corner blocks: larger u with smaller v, smaller u with smaller v,
            // smaller u with larger v, and larger u with larger v. The second loop adds the four
            // side strips of selfSize cells each, on the larger-u, smaller-v, smaller-u and
            // larger-v sides of the square.
            for (int i = 0; i < areaSize; i++)
            {
                for (int j = 0; j < areaSize; j++)
                {
                    u_temp = u + i + selfSize;
                    v_temp = v - j - selfSize;
                    HanderAreaPos(u_temp, v_temp);
                    u_temp = u - (i + 1);
                    v_temp = v - j - selfSize;
                    HanderAreaPos(u_temp, v_temp);
                    u_temp = u - (i + 1);
                    v_temp = v + (j + 1);
                    HanderAreaPos(u_temp, v_temp);
                    u_temp = u + i + selfSize;
                    v_temp = v + (j + 1);
                    HanderAreaPos(u_temp, v_temp);
                }
                for (int j = 0; j < selfSize; j++)
                {
                    u_temp = u + i + selfSize;
                    v_temp = v - j;
                    HanderAreaPos(u_temp, v_temp);
                    u_temp = u + j;
                    v_temp = v - (i + selfSize);
                    HanderAreaPos(u_temp, v_temp);
                    u_temp = u - (i + 1);
                    v_temp = v - j;
                    HanderAreaPos(u_temp, v_temp);
                    u_temp = u + j;
                    v_temp = v + (i + 1);
                    HanderAreaPos(u_temp, v_temp);
                }
            }
            // The square is appended after the ring, so it sits at the end of the list. With
            // areaSize 0 the result is only the square, or empty when needSelfPos is false.
            if (needSelfPos)
            {
                for (int i = 0; i < selfSize; ++i)
                {
                    //处理内部方形
                    for (int j = 0; j < selfSize; ++j)
                    {
                        // Same duplicate check as HanderAreaPos, done inline; rows are taken at v
                        // - i and columns at u + j.
                        _tempkey = new Vector2(u + j, v - i);
                        if (!_list.Exists(value => value == _tempkey))
                        {
                            _list.Add(new Vector2(u + j, v - i));
                        }
                    }
                }
            }
            return _list;
        }

        /// <summary>
        /// 根据u,v坐标获取矩形区域的坐标
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <param name="areaSize">范围 默认为1 范围需要 上下左右吧所有的方块都包含进去 例如 selfSize = 3 那么isSelf的为矩形 3 x 3</param>
        /// <param name="needSelfPos">返回结果是否需要自己的坐标</param>
        /// <returns></returns>
        public static List<int> GetMapInfoAreaPosList(int u, int v, int areaSize, int selfSize = 1, bool needSelfPos = true)
        {
            // Same cells in the same order, each packed with UVToInt. Cells with a negative v,
            // which the ring produces next to v = 0, do not unpack to the same cell.
            List<Vector2> posList = GetMapInfoAreaVector2PosList(u, v, areaSize, selfSize, needSelfPos);
            return Vector2ListToIntList(posList);
        }

        /// <summary>
        /// 获取建筑的区域类型(唯一,但是key是点)
        /// </summary>
        public static Dictionary<Vector2, MapBuildingTileAreaType> GetMapBuildingAreaTypeListForKeyWithVector2(List<Vector2> _posList, bool IsSquare = true, bool hasMiddle = true)
        {
            // Classifies each cell by which of its four neighbours are also in _posList: _temps[0]
            // is y - 1, [1] is y + 1, [2] is x - 1 and [3] is x + 1. Missing only y-1, y+1, x-1 or
            // x+1 gives LeftTop, RightDown, LeftDown or RightTop. Missing y-1 and x+1 gives Top,
            // y+1 and x-1 gives Down, y-1 and x-1 gives Left, and y+1 and x+1 gives Right. No
            // neighbour at all gives Piont.
            Vector2 _temp;
            Dictionary<Vector2, MapBuildingTileAreaType> _resultResult = new Dictionary<Vector2, MapBuildingTileAreaType>();
            bool[] _temps = new bool[8];
            // Each neighbour lookup scans the whole list, so the cost is quadratic in its size.
            // The lambdas read _temp while Exists runs, so reusing _temp for the next lookup does
            // not disturb earlier results.
            for (int i = 0; i < _posList.Count; i++)
            {
                Vector2 pos = _posList[i];
                _temp = new Vector2((int)pos.x, (int)pos.y - 1);
                _temps[0] = _posList.Exists(_v => _v == _temp);
                _temp = new Vector2((int)pos.x, (int)pos.y + 1);
                _temps[1] = _posList.Exists(_v => _v == _temp);
                _temp = new Vector2((int)pos.x - 1, (int)pos.y);
                _temps[2] = _posList.Exists(_v => _v == _temp);
                _temp = new Vector2((int)pos.x + 1, (int)pos.y);
                _temps[3] = _posList.Exists(_v => _v == _temp);
                // Example: in a 3 by 3 block with x 10..12 and y 8..10, (11, 10) lacks only y + 1
                // and becomes RightDown. (10, 10) lacks y + 1 and x - 1 and becomes Down. The
                // centre (11, 9) has all four neighbours and falls through to Middle.
                if (!_temps[0] && _temps[1] && _temps[2] && _temps[3])
                {
                    // Dictionary.Add throws on a repeated key, so _posList must not contain the
                    // same cell twice.
                    _resultResult.Add(pos, MapBuildingTileAreaType.LeftTop);
                }
                else if (!_temps[1] && _temps[0] && _temps[2] && _temps[3])
                {
                    _resultResult.Add(pos, MapBuildingTileAreaType.RightDown);
                }
                else if (!_temps[2] && _temps[0] && _temps[1] && _temps[3])
                {
                    _resultResult.Add(pos, MapBuildingTileAreaType.LeftDown);
                }
                else if (!_temps[3] && _temps[0] && _temps[1] && _temps[2])
                {
                    _resultResult.Add(pos, MapBuildingTileAreaType.RightTop);
                }
                else if (!_temps[0] && !_temps[3] && _temps[1] && _temps[2])
                {
                    _resultResult.Add(pos, MapBuildingTileAreaType.Top);
                }
                else if (!_temps[1] && !_temps[2] && _temps[0] && _temps[3])
                {
                    _resultResult.Add(pos, MapBuildingTileAreaType.Down);
                }
                else if (!_temps[0] && !_temps[2] && _temps[1] && _temps[3])
                {
                    _resultResult.Add(pos, MapBuildingTileAreaType.Left);
                }
                else if (!_temps[1] && !_temps[3] && _temps[0] && _temps[2])
                {
                    _resultResult.Add(pos, MapBuildingTileAreaType.Right);
                }
                else if (!_temps[0] && !_temps[1] && !_temps[2] && !_temps[3])
                {
                    _resultResult.Add(pos, MapBuildingTileAreaType.Piont);
                }
                else
                {
                    // Every remaining pattern becomes Middle only when IsSquare and hasMiddle are
                    // both true. That covers all four neighbours present, a single neighbour, or
                    // two opposite ones missing. Otherwise the cell gets no entry, so the result
                    // can be smaller than _posList.
                    if (IsSquare)
                    {
                        //都有则为中心点
                        if (hasMiddle)
                        {
                            _resultResult.Add(pos, MapBuildingTileAreaType.Middle);
                        }
                    }
                    else
                    {
                        //如果不是矩形，那么需要处理区域外围
                        _temp = new Vector2((int)pos.x + 1, (int)pos.y - 1);
                        _temps[4] = _posList.Exists(_v => _v == _temp);
                        _temp = new Vector2((int)pos.x + 1, (int)pos.y + 1);
                        _temps[5] = _posList.Exists(_v => _v == _temp);
                        _temp = new Vector2((int)pos.x - 1, (int)pos.y - 1);
                        _temps[6] = _posList.Exists(_v => _v == _temp);
                        _temp = new Vector2((int)pos.x - 1, (int)pos.y + 1);
                        _temps[7] = _posList.Exists(_v => _v == _temp);
                    }
                }

            }
            return _resultResult;
        }
        /// <summary>
        /// 获取建筑的区域类型(唯一,但是key是点)
        /// </summary>
        public static Dictionary<int, MapBuildingTileAreaType> GetMapBuildingAreaTypeList(List<int> _posList, bool IsSquare = true, bool hasMiddle = true)
        {
            // Same classification as GetMapBuildingAreaTypeListForKeyWithVector2, but on packed
            // ids. Each id is unpacked, its neighbours are repacked with UVToInt and looked up,
            // and each result is keyed by the original id.
            Dictionary<int, MapBuildingTileAreaType> _resultResult = new Dictionary<int, MapBuildingTileAreaType>();
            bool[] _temps = new bool[8];
            // 临时value值
            int _temp = 0;
            for (int i = 0; i < _posList.Count; i++)
            {
                Vector2 pos = IntToUV(_posList[i]);
                // A negative packed id unpacks to a negative x; such entries are skipped and get
                // no result entry.
                if (pos.x < 0 || pos.y < 0)
                {
                    continue;
                }
                _temp = UVToInt((int)pos.x, (int)pos.y - 1);
                _temps[0] = _posList.Exists(_v => _v == _temp);
                _temp = UVToInt((int)pos.x, (int)pos.y + 1);
                _temps[1] = _posList.Exists(_v => _v == _temp);
                _temp = UVToInt((int)pos.x - 1, (int)pos.y);
                _temps[2] = _posList.Exists(_v => _v == _temp);
                _temp = UVToInt((int)pos.x + 1, (int)pos.y);
                _temps[3] = _posList.Exists(_v => _v == _temp);
                if (!_temps[0] && _temps[1] && _temps[2] && _temps[3])
                {
                    // As in the Vector2 version, a repeated id in _posList makes Dictionary.Add
                    // throw.
                    _resultResult.Add(_posList[i], MapBuildingTileAreaType.LeftTop);
                }
                else if (!_temps[1] && _temps[0] && _temps[2] && _temps[3])
                {
                    _resultResult.Add(_posList[i], MapBuildingTileAreaType.RightDown);
                }
                else if (!_temps[2] && _temps[0] && _temps[1] && _temps[3])
                {
                    _resultResult.Add(_posList[i], MapBuildingTileAreaType.LeftDown);
                }
                else if (!_temps[3] && _temps[0] && _temps[1] && _temps[2])
                {
                    _resultResult.Add(_posList[i], MapBuildingTileAreaType.RightTop);
                }
                else if (!_temps[0] && !_temps[3] && _temps[1] && _temps[2])
                {
                    _resultResult.Add(_posList[i], MapBuildingTileAreaType.Top);
                }
                else if (!_temps[1] && !_temps[2] && _temps[0] && _temps[3])
                {
                    _resultResult.Add(_posList[i], MapBuildingTileAreaType.Down);
                }
                else if (!_temps[0] && !_temps[2] && _temps[1] && _temps[3])
                {
                    _resultResult.Add(_posList[i], MapBuildingTileAreaType.Left);
                }
                else if (!_temps[1] && !_temps[3] && _temps[0] && _temps[2])
                {
                    _resultResult.Add(_posList[i], MapBuildingTileAreaType.Right);
                }
                else if (!_temps[0] && !_temps[1] && !_temps[2] && !_temps[3])
                {
                    _resultResult.Add(_posList[i], MapBuildingTileAreaType.Piont);
                }
                else
                {
                    if (IsSquare)
                    {
                        //都有则为中心点
                        if (hasMiddle)
                        {
                            _resultResult.Add(_posList[i], MapBuildingTileAreaType.Middle);
                        }
                    }
                    else
                    {
                        //如果不是矩形，那么需要处理区域外围
                        _temp = UVToInt((int)pos.x + 1, (int)pos.y - 1);
                        _temps[4] = _posList.Exists(_v => _v == _temp);
                        _temp = UVToInt((int)pos.x + 1, (int)pos.y + 1);
                        _temps[5] = _posList.Exists(_v => _v == _temp);
                        _temp = UVToInt((int)pos.x - 1, (int)pos.y - 1);
                        _temps[6] = _posList.Exists(_v => _v == _temp);
                        _temp = UVToInt((int)pos.x - 1, (int)pos.y + 1);
                        _temps[7] = _posList.Exists(_v => _v == _temp);
                    }
                }

            }
            return _resultResult;
        }

        /// <summary>
        /// Packs each Vector2 with UVToInt and keeps the list order; fractional components are
        /// truncated.
        /// </summary>
        static List<int> Vector2ListToIntList(List<Vector2> v2List)
        {
            List<int> re = new List<int>();
            {
                Vector2 postion;
                for (int i = 0; i < v2List.Count; i++)
                {
                    postion = v2List[i];
                    re.Add(MapUtils.UVToInt(postion));
                }
            }
            return re;
        }
        /// <summary>
        /// Inverse of Vector2ListToIntList: unpacks each id with IntToUV, in order.
        /// </summary>
        static List<Vector2> IntListToVector2List(List<int> v2List)
        {
            List<Vector2> re = new List<Vector2>();
            {
                int postion;
                for (int i = 0; i < v2List.Count; i++)
                {
                    postion = v2List[i];
                    re.Add(MapUtils.IntToUV(postion));
                }
            }
            return re;
        }

        /// <summary>
        /// The checks run in this order and the first match wins. A sprite id accepted by several
        /// TileMapData checks is graded as a town first, then player city, map building and
        /// resource point. Anything else is BackGround.
        /// </summary>
        public static MapNightGrayLevel TileDataTypeChangeGrayLevel(int spriteId)
        {
            if (TileMapData.IsMapTown(spriteId))
            {
                return MapNightGrayLevel.MapCity;
            }
            else if (TileMapData.IsPlayerCity(spriteId))
            {
                return MapNightGrayLevel.PlayerCity;
            }
            else if (TileMapData.IsMapBuilding(spriteId))
            {
                return MapNightGrayLevel.MapBuilding;
            }
            else if (TileMapData.IsConfigResPoint(spriteId))
            {
                return MapNightGrayLevel.MapRes;
            }
            else
            {
                return MapNightGrayLevel.BackGround;
            }
        }
        /// <summary>
        /// Looks up the town config by citySid in MapTownModel's TownDataS, unpacks the string Pos
        /// into (u, v) and delegates to the config overload.
        /// </summary>
        public static string GetTownDiamondPosName(long citySid, string Pos)
        {
            MapAreaTownConfig TownConfig = MapTownModel.Instance.TownDataS[citySid].config;
            Vector2 uv = StrToUV(Pos);
            return GetTownDiamondPosName(TownConfig, (int)uv.x, (int)uv.y);
        }

        /// <summary>
        /// Same lookup as the string overload, for a cell already given as u and v.
        /// </summary>
        public static string GetTownDiamondPosName(long citySid, int u, int v)
        {
            MapAreaTownConfig TownConfig = MapTownModel.Instance.TownDataS[citySid].config;
            return GetTownDiamondPosName(TownConfig, u, v);
        }

        public static string GetTownDiamondPosName(MapAreaTownConfig Config, int u, int v)
        {
            // A null config gives an empty name without any lookup.
            if (Config == null)
            {
                return "";
            }
            // sSize is the town's side length in tiles, derived from its display type, and it also
            // forms part of the label key.
            int sSize = TileMapData.GetDataSpriteSize(Config.mapShowType);

            string PosKeyBase = string.Format("Map_Town{0}_", sSize);

            // x counts tiles from the anchor UVCoord toward larger u, and y counts toward smaller
            // v, matching the square from GetMapCityPosList. Cells outside the sSize by sSize
            // square give an empty name. Example: sSize 3, UVCoord (100, 200), u 101, v 198 gives
            // x 1, y 2 and the key "Map_Town3_12".
            int x = u - Config.UVCoord[0];
            int y = Config.UVCoord[1] - v;
            if (x >= 0 && y >= 0 && x < sSize && y < sSize)
            {
                PosKeyBase = PosKeyBase + x.ToString() + y.ToString();
            }
            else
            {
                return "";
            }

            // The built key is resolved through Lang.get into the display text.
            return Lang.get(PosKeyBase);
        }
        /// <summary>
        /// 获取 UV（获取中心点） 建筑物体的类型
        /// NOTE: mapcity类型需要知道 mapInfo
        /// </summary>
        public static int GetMapInfoTypeSize(MapInfoType _type, ref UnityEngine.Vector2 pos, TileMap2DView45R mapView, long mapInfo = 0)
        {
            // citySize stays 1 and pos keeps the caller's value unless _type is mapcity and a
            // MapAreaTownConfig exists for the id mapInfo. In that case pos becomes the world
            // position of the town's anchor UV and citySize becomes the config's type.
            int citySize = 1;
            if (_type == MapInfoType.mapcity && ConfigManager.Instance.IsExistConfigFromDic<MapAreaTownConfig>(mapInfo))
            {
                MapAreaTownConfig _config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(mapInfo);
                pos = mapView.getWorldPosByUVIndex(_config.UVCoord[0], _config.UVCoord[1]);
                citySize = _config.type;
            }
            // pos is passed by ref, so the caller's vector is raised by half a tile height for
            // each size step beyond one. Example: tileSize.y 64 and citySize 3 add 64; size 1
            // leaves it unchanged.
            pos.y += (mapView.tileSize.y * 0.5f) * (citySize - 1);
            return citySize;
        }
        /// <summary>
        /// 获取 _data 建筑地图占用的 UV 坐标列表
        /// </summary>
        public static List<string> GetMapCityPosList(MapTileTownData _data)
        {
            // Lists the type by type square from GetCityPos, with columns (i) outer and rows (j)
            // inner and v decreasing, as UVToStr strings. Type 2 at (5, 9) yields the ids of (5,
            // 9), (5, 8), (6, 9) and (6, 8), in that order.
            List<string> uvlist = new List<string>();
            for (int i = 0; i < _data.Config.type; i++)
            {
                for (int j = 0; j < _data.Config.type; j++)
                {
                    UnityEngine.Vector2 tileUV = new UnityEngine.Vector2(_data.GetCityPos().x + i, _data.GetCityPos().y - j);
                    string str = UVToStr((int)tileUV.x, (int)tileUV.y);
                    uvlist.Add(str);
                }
            }
            return uvlist;
        }


        /// <summary>
        /// 获取 _data 建筑地图占用的 UV 坐标列表
        /// </summary>
        public static List<Vector2> GetMapCityPosListVec(MapTileTownData _data)
        {
            // Same cells and order as GetMapCityPosList, as Vector2 values instead of packed
            // strings.
            List<Vector2> uvlist = new List<Vector2>();
            for (int i = 0; i < _data.Config.type; i++)
            {
                for (int j = 0; j < _data.Config.type; j++)
                {
                    UnityEngine.Vector2 tileUV = new UnityEngine.Vector2(_data.GetCityPos().x + i, _data.GetCityPos().y - j);
                    uvlist.Add(tileUV);
                }
            }
            return uvlist;
        }
        /// <summary>
        /// 获取uv为坐下角点， area为范围 的矩形区域
        /// </summary>
        /// <param name="x">left</param>
        /// <param name="y">buttom</param>
        /// <param name="area">矩形区域 area = 2 === > 2x2 x,y,x+1,y,x,y-1,x+1,y-1</param>
        /// <returns></returns>
        public static List<Vector2> GetPointArea(int x, int y, int area)
        {
            // Same layout for any corner: area 2 at (x, y) yields (x, y), (x, y - 1), (x + 1, y),
            // (x + 1, y - 1). An area of 0 or less yields an empty list.
            List<Vector2> uvlist = new List<Vector2>();
            for (int i = 0; i < area; i++)
            {
                for (int j = 0; j < area; j++)
                {
                    UnityEngine.Vector2 tileUV = new UnityEngine.Vector2(x +i, y - j);
                    uvlist.Add(tileUV);
                }
            }
            return uvlist;
        }
        /// <summary>
        /// 获取 功能图标名
        /// </summary>
        public static string GetFuncIconName(PlayerMapFunc type)
        {
            // Maps a map action to an icon sprite name. Several actions share one icon, and any
            // action not listed returns an empty string.
            string iconStr = "";
            switch (type)
            {
                case PlayerMapFunc.ChengChiInfo_Check://查看城池信息
                case PlayerMapFunc.ChaKan:
                case PlayerMapFunc.Check_DiTuJianZhu:
                case PlayerMapFunc.BuDuiChaKan:
                case PlayerMapFunc.JiJieChaKan:
                    iconStr = "icon_search";
                    break;
                case PlayerMapFunc.AwalongTownExplain://新手说明
                    iconStr = "icon_playinstructions";
                    break;
                case PlayerMapFunc.JiaSu://加速
                    iconStr = "icon_speed_up_01";
                    break;
                case PlayerMapFunc.XingJunZhaoHui://撤军
                case PlayerMapFunc.CaiJiZhaoHui:
                    iconStr = "icon_removal";
                    break;
                case PlayerMapFunc.ZhuFangZhaoHui://撤回
                case PlayerMapFunc.ChengChiZhaohui:
                case PlayerMapFunc.ZhaoHui_DiTuJianZhu:
                    iconStr = "icon_cheFang";
                    break;
                case PlayerMapFunc.JiJieWaiCheng://集结攻城
                    iconStr = "icon_teamAttack_outside";
                    break;
                case PlayerMapFunc.GongJiExternalChengChi://攻城外场
                    iconStr = "icon_attack_outside";
                    break;
                case PlayerMapFunc.JiJieGongJi://集结攻击
                    iconStr = "icon_teamAttack";
                    break;
                case PlayerMapFunc.ChuZheng://出征
                    iconStr = "icon_attackPlayer";
                    break;
                case PlayerMapFunc.GongJiInteriorChengChi://攻击内场
                    iconStr = "icon_attack_inside";
                    break;
                case PlayerMapFunc.JiJieNeiCheng://集结内城
                    iconStr = "icon_teamAttack_inside";
                    break;
                case PlayerMapFunc.CaiJi://采集
                    iconStr = "icon_collect";
                    break;
                case PlayerMapFunc.QianCheng://迁城
                    iconStr = "icon_moveCity";
                    break;
                case PlayerMapFunc.GongJi://攻击
                case PlayerMapFunc.GongDaZiYuan://攻打
                case PlayerMapFunc.JingGong_DiTuJianZhu://进攻地图建筑
                    iconStr = "icon_the guards";
                    break;
                case PlayerMapFunc.XuanZe_DiTuJianZhu://选择
                    iconStr = "icon_building";
                    break;
                case PlayerMapFunc.ZhuFangChengChi://驻扎
                case PlayerMapFunc.ZhuFang_DiTuJianZhu://驻防地图建筑
                    iconStr = "icon_cc_zf";
                    break;
                case PlayerMapFunc.ChengChiRenWu://任务
                    iconStr = "icon_task";
                    break;
                case PlayerMapFunc.YunBing://运兵
                    iconStr = "icon_cc_yb";
                    break;
                case PlayerMapFunc.XieFang://卸防
                    iconStr = "icon_xb_xf";
                    break;
                case PlayerMapFunc.Repair_MapBuilding://修复
                case PlayerMapFunc.Rebuild_MapBuilding://再次修复
                    iconStr = "icon_repairBuilding";
                    break;
                case PlayerMapFunc.DeclareWar://宣战
                    iconStr = "icon_declareWar";
                    break;
                case PlayerMapFunc.ZhengCha://侦察
                    iconStr = "icon_zhengCha";
                    break;

                case PlayerMapFunc.GengGaiWaiGuan:// 更改外观
                    iconStr = "changeCitySkin";
                    break;
                case PlayerMapFunc.JingRuZhuCheng:// 进入
                    iconStr = "enterCity";
                    break;

                case PlayerMapFunc.CuiHui_DiTuJianZhu:// 摧毁
                    iconStr = "icon_destroyBuilding";
                    break;
                case PlayerMapFunc.QuXiaoCuiHui_DiTuJianZhu:// 取消摧毁
                    iconStr = "icon_cancleDestroyBuilding";
                    break;
                case PlayerMapFunc.Shengji_DiTuJianZhu:    // 升级
                    iconStr = "icon_upgradeBuilding";
                    break;
                case PlayerMapFunc.JiFei_RoleCity:
                    iconStr = "icon_jiFei";
                    break;
                default:
                    break;
            }
            return iconStr;
        }

        public static string GetTerrainStr(TerrainType _type)
        {
            // Unmatched terrain values fall back to Volcano rather than an empty string.
            switch (_type)
            {
                case TerrainType.Volcano:
                    return VolcanoStr;
                case TerrainType.IceField:
                    return IceFieldStr;
                case TerrainType.Grassland:
                    return GrasslandStr;
                default:
                    return VolcanoStr;
            }
        }

        public static string GetTerrainStr(int _type)
        {
            // The int and long overloads map codes 1, 2 and 3 to Volcano, IceField and Grassland;
            // any other code, including 0, also returns Volcano.
            switch (_type)
            {
                case 1:
                    return VolcanoStr;
                case 2:
                    return IceFieldStr;
                case 3:
                    return GrasslandStr;
                default:
                    return VolcanoStr;
            }
        }

        public static string GetTerrainStr(long _type)
        {
            switch (_type)
            {
                case 1:
                    return VolcanoStr;
                case 2:
                    return IceFieldStr;
                case 3:
                    return GrasslandStr;
                default:
                    return VolcanoStr;
            }
        }
        /// <summary>
        /// 根据位置获取 点击目标类型
        /// </summary>
        public static MapInfoType GetMapInfoTypeByUV(Vector2 target)
        {
            MapInfoType _type;
            // Prefers the tile data MapModel holds under the packed id of target. Only when none
            // is stored does it classify the base tile map sprite at the truncated (x, y).
            MapTileData _tiledata = MapModel.Instance.GetMapTileData(UVToInt(target));
            if (_tiledata != null)
            {
                _type = _tiledata.Type;
            }
            else
            {
                TileMapData45R _data = MapModel.Instance.FindTileMapData((int)target.x, (int)target.y);
                _type = TileMapData.GetMapInfoType(_data.spriteId);
            }
            return _type;
        }
    }
}
