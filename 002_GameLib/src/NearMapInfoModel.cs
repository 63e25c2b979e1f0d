/*
 * Collects nearby map points of interest for the near-map window: resource tiles, other players
 * and monsters around the player's city, ordered by distance. Points are cached in one dictionary
 * keyed by grouped info type. Resources come from scanning a circle of tiles around the city and
 * asking the server only for tiles that lack owner names. Players and monsters come from a
 * separate server request that rebuilds the cache while keeping the resource list. Each category
 * is re-fetched at most once per 8 seconds, unless the city has moved since the last search.
 * GetNowTypeInfoList drives these paths. FindNearestTypeTileData filters its result down to the
 * closest matching tile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using UnityEngine;
using HonorFore.Asset;

namespace GameLib
{
    public class NearMapInfoModel : ModelBase
    {
        /// <summary>
        /// Unlike the defence model, creation here registers no events; Dispose clears this
        /// reference so the next Inst starts with an empty cache and zeroed timestamps.
        /// </summary>
        private static NearMapInfoModel instence;
        public static NearMapInfoModel Inst
        {
            get
            {
                if (instence == null)
                {
                    instence = new NearMapInfoModel();
                }
                return instence;
            }
        }
        /// <summary>
        /// Cache keyed by the grouped type from MapModel.GetSameMapInfoType, so monster and
        /// monsterBoss tiles share the monster list.
        /// </summary>
        Dictionary<MapInfoType, List<MapTileData>> localCacheDatas = new Dictionary<MapInfoType, List<MapTileData>>();
        public int LastSelectTagIndex;

        /// <summary>
        /// These radii are read from global config on every access and parsed to int; type 1 picks
        /// NearResSize, and any other type value picks SearchResSize.
        /// </summary>
        public int NearResSize
        {
            get { return StringUtils.Str2Int(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(104).value); }
        }
        public int SearchResSize
        {
            get { return StringUtils.Str2Int(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(106).value); }
        }
        public int MagicDragonHoleSearchSize
        {
            get { return StringUtils.Str2Int(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(100).value); }
        }
        /// <summary>
        /// Seconds from TimeKit.GetSecondTime at the last server fetch of each kind; at 0 the first
        /// call always fetches, as long as the clock value is at least 8.
        /// </summary>
        private int lastGetExtraInfoTime;
        private int lastGetResInfoTime;
        public void OpenPanel(MapTileView _mapView)
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.NearMapWindow, ELoadType.Default, new object[] { _mapView});
        }

        public void OpenPanel(MapTileView _mapView, int curTypeIndex, int curDetailTypeIndex, int curSearchLv)
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.NearMapWindow, ELoadType.Default, new object[] { _mapView, curTypeIndex, curDetailTypeIndex, curSearchLv });
        }

        /// <summary>
        /// A moved city forces a fetch and clears the flag. Otherwise, a call within 8 seconds of
        /// the last resource request just runs the callback against the current cache.
        /// </summary>
        private void GetNearResInfo(MapTileView _mapView,int type,CallBack _callBack = null)
        {
            if (MapModel.Instance.IsMovedCity_NearSearch)
            {
                GetMapInfoDataFromServer(MapInfoType.resource, _mapView, _callBack,type);
                MapModel.Instance.IsMovedCity_NearSearch = false;
                return;
            }

            // The resource timestamp is set only when a server request is actually sent, so if
            // every tile already has an owner name, the next call scans again.
            if (TimeKit.GetSecondTime() - lastGetResInfoTime< 8)
            {
                if (_callBack != null)
                {
                    _callBack.Invoke();
                }
            }
            else
            {
                MapModel.Instance.IsMovedCity_NearSearch = false;
                GetMapInfoDataFromServer(MapInfoType.resource, _mapView, _callBack,type);
            }
        }

        //获取附加信息，玩家，怪
        private void GetExtraPointInfoList(MapInfoType mapInfoType,MapTileView _mapView, CallBack _callback, int type)
        {
            if (MapModel.Instance.IsMovedCity_NearSearch)
            {
                GetMapInfoDataFromServer(mapInfoType, _mapView, _callback,type);
                MapModel.Instance.IsMovedCity_NearSearch = false;
                return;
            }

            if (TimeKit.GetSecondTime() - lastGetExtraInfoTime < 8)
            {
                if (_callback != null)
                {
                    _callback.Invoke();
                }
            }
            else
            {
                MapModel.Instance.IsMovedCity_NearSearch = false;
                GetMapInfoDataFromServer(mapInfoType, _mapView,_callback,type);
            }
        }

        //从服务器请求没有缓存的数据
        private void GetMapInfoDataFromServer(MapInfoType mapInfoType, MapTileView _mapView, CallBack _callback,int type)
        {
            if (mapInfoType == MapInfoType.resource)
            {
                if (localCacheDatas.ContainsKey(mapInfoType))
                {
                    // The resource entry is dropped first so that a stale list is not kept while
                    // fresh data is gathered.
                    localCacheDatas.Remove(mapInfoType);
                }

                // Only tiles whose MapModel data is missing, is not resource data, or has no owner
                // nickname are sent to the server, as comma-joined position ints.
                List<MapTileData> mapTileDatas = GetInfoListByType(_mapView, type == 1?NearResSize:SearchResSize, MapInfoType.resource);
                List<string> needGetDatasKeys = new List<string>();

                for (int i = 0; i < mapTileDatas.Count; i++)
                {
                    MapTileResourceData data = MapModel.Instance.GetMapTileData(mapTileDatas[i].GetPosInt, true) as MapTileResourceData;
                    if (string.IsNullOrEmpty(data?.OwnerInfo?.Nickname))
                    {
                        needGetDatasKeys.Add(mapTileDatas[i].GetPosInt.ToString());
                    }
                }
                if (needGetDatasKeys.Count != 0)
                {
                    string posArray = StringUtils.StrArray2Str(needGetDatasKeys.ToArray(), ',');
                    // Until this reply arrives the resource entry is missing. On reply the circle
                    // is scanned again, so the cache reflects whatever MapModel holds then.
                    GameNetBase.getNet<MapNet>().GetMapResSimpleInfo(posArray, (List<MapTileData> resDatas) =>
                    {
                        localCacheDatas[MapInfoType.resource] = GetInfoListByType(_mapView, type == 1 ? NearResSize : SearchResSize, MapInfoType.resource);
                        if (_callback != null)
                        {
                            _callback.Invoke();
                        }
                    });
                    lastGetResInfoTime = TimeKit.GetSecondTime();
                }
                else
                {
                    // With nothing to ask for, the scanned list is cached directly and the
                    // callback runs at once.
                    localCacheDatas[MapInfoType.resource] = mapTileDatas;
                    if (_callback != null)
                    {
                        _callback.Invoke();
                    }
                }
            }
            else
            {
                // The type argument is passed through to the server request unchanged.
                GameNetBase.getNet<MapNet>().GetMapInfoExtra(type, (object erlInfo) =>
                {
                    List<MapTileData> resIdList = new List<MapTileData>();
                    // Only when a resource list is cached is it copied and the whole cache
                    // cleared. Otherwise existing player and monster lists stay, and new tiles are
                    // appended to them.
                    if (localCacheDatas.ContainsKey(MapInfoType.resource))
                    {
                        resIdList = new List<MapTileData>(localCacheDatas[MapInfoType.resource]);
                        localCacheDatas.Clear();
                    }
                   ErlArray Erls = erlInfo as ErlArray;
                    if (Erls.Value.Length != 0)
                    {
                        List<MapTileData> mapTileDatas = MapNet.HandleMapInfo(Erls, true);
                        for (int i = 0; i < mapTileDatas.Count; i++)
                        {
                            MapInfoType sameType = MapModel.Instance.GetSameMapInfoType(mapTileDatas[i].Type);
                            if (!localCacheDatas.ContainsKey(sameType))
                            {
                                localCacheDatas.Add(sameType, new List<MapTileData>());
                            }
                            // Role tiles belonging to the local player are skipped, so the player
                            // never lists their own city.
                            if (mapTileDatas[i].Type != MapInfoType.role_show || (mapTileDatas[i].Type == MapInfoType.role_show && !((MapTileRoleData)mapTileDatas[i]).OtherplayerInfo.uid.Equals(PlayerModel.Inst.Uid)))
                            {
                                if (localCacheDatas.ContainsKey(sameType))
                                {
                                    localCacheDatas[sameType].Add(mapTileDatas[i]);
                                }
                                else
                                {
                                    localCacheDatas.Add(sameType, new List<MapTileData>() { mapTileDatas[i] });
                                }
                            }
                        }
                    }

                    lastGetExtraInfoTime = TimeKit.GetSecondTime();
                    // The saved resource tiles are appended after any resource tiles from this
                    // reply, so a later extra fetch does not wipe resource results.
                    if (localCacheDatas.ContainsKey(MapInfoType.resource))
                    {
                        localCacheDatas[MapInfoType.resource].AddRange(resIdList);
                    }
                    else
                    {
                        localCacheDatas.Add(MapInfoType.resource, resIdList);
                    }
                    if (_callback != null)
                    {
                        _callback.Invoke();
                    }
                });
            }
        }

        /// <summary>
        /// Results always go through _callback, as a distance-sorted list or an empty one when
        /// nothing is cached; types other than the three handled cases never call it.
        /// </summary>
        public void GetNowTypeInfoList(MapTileView mapView, MapInfoType nowType, Action<List<MapTileData>> _callback,int type)
        {
            List<MapTileData> datas = new List<MapTileData>();

            switch (nowType)
            {
                case MapInfoType.resource:
                    GetNearResInfo(mapView,type,() =>
                    {
                        if (localCacheDatas.ContainsKey(nowType) && localCacheDatas[nowType].Count > 0)
                        {
                            datas = this.SortDataList(mapView, localCacheDatas[nowType]);
                        }
                        _callback(datas);
                    });
                    break;
                case MapInfoType.role_show:
                    GetExtraPointInfoList(nowType, mapView, () =>
                    {
                        if (localCacheDatas.ContainsKey(nowType))
                        {
                            datas = this.SortDataList(mapView, localCacheDatas[nowType]);
                        }
                        _callback(datas);
                    },type);
                    break;
                case MapInfoType.monster:
                case MapInfoType.monsterBoss:
                    // Boss requests read and fill the shared monster group, so both kinds come
                    // back together.
                    GetExtraPointInfoList(MapInfoType.monster, mapView, () =>
                      {
                          if (localCacheDatas.ContainsKey(MapInfoType.monster) && localCacheDatas[MapInfoType.monster].Count > 0)
                          {
                              datas = this.SortDataList(mapView, localCacheDatas[MapInfoType.monster]);
                          }
                          _callback(datas);
                      },type);
                    break;
            }
        }


        //根据坐标祝点计算资源点
        public List<MapTileData> GetInfoListByType(MapTileView _mapview, int _size, MapInfoType mapInfoType)
        {
            List<MapTileData> datalist = new List<MapTileData>();

            // The box is clamped to 0..MapModel.uvLength so scans near the map edge stay on the
            // map.
            var MinX = Mathf.Clamp((int)MapModel.Instance.myCityMapPos.x - _size, 0, MapModel.uvLength);
            var MinY = Mathf.Clamp((int)MapModel.Instance.myCityMapPos.y - _size, 0, MapModel.uvLength);
            var MaxX = Mathf.Clamp((int)MapModel.Instance.myCityMapPos.x + _size, 0, MapModel.uvLength);
            var MaxY = Mathf.Clamp((int)MapModel.Instance.myCityMapPos.y + _size, 0, MapModel.uvLength);

            Vector2 myPos = MapModel.Instance.myCityMapPos;
            for (int y = MinY; y < MaxY; y++)
            {
                for (int x = MinX; x < MaxX; x++)
                {
                    Vector2 point = new Vector2(x, y);
                    if (InCircle(myPos, point, _size))
                    {
                        byte tileID = _mapview.GetDataForUV(x, y, true);

                        switch (mapInfoType)
                        {
                            // Role tiles come from MapModel's tile data, whereas resource tiles
                            // are built fresh from the view's tile id and kept only if that sprite
                            // is a configured resource point; other types add nothing.
                            case MapInfoType.role_show:
                                MapTileData tileData = MapModel.Instance.GetMapTileData(MapUtils.UVToInt(x, y), true);
                                if (tileData is MapTileRoleData)
                                {
                                    datalist.Add(tileData);
                                }
                                break;
                            case MapInfoType.resource:
                                MapTileData mapTileData = MapTileData.CreateData(x, y, tileID, false);
                                if (TileMapData.IsConfigResPoint(mapTileData.spriteId))
                                {
                                    datalist.Add(mapTileData);
                                }
                                break;
                        }
                    }
                }
            }

            return datalist;
        }

        /// <summary>
        /// The default monster search level is the highest level of that monster type the player
        /// has killed, taken from MapModel.
        /// </summary>
        public int FilterDefaultSearchLv_Monster(MapMonsterType monsterType)
        {
            return MapModel.Instance.GetKilledMaxLv(monsterType);
        }

        /// <summary>
        /// Returns the lowest level from 1 up to UnlockSearchMaxLv that has a resource config whose
        /// LvLimit the player meets. If no level qualifies, or the maximum is below 1, it returns
        /// UnlockSearchMaxLv itself.
        /// </summary>
        public int FilterDefaultSearchLv_Resource(MapInfoSearchConfig mapInfoSearchConfig)
        {
            for (int i = 1; i <= mapInfoSearchConfig.UnlockSearchMaxLv; i++)
            {
                var config = MapModel.Instance.GetMapInfoConfig(MapInfoType.resource, mapInfoSearchConfig.DetailType, i) as MapResourseConfig;
                if (config != null)
                {
                    if (PlayerModel.Inst.Lv >= config.LvLimit)
                    {
                        return i;
                    }
                }
            }
            return mapInfoSearchConfig.UnlockSearchMaxLv;
        }


        /// <summary>
        /// Uses plain Euclidean distance with an inclusive edge, so a tile exactly radius away
        /// counts.
        /// </summary>
        private bool InCircle(Vector2 circlePoint, Vector2 point, float radius)
        {
            float distance = Vector2.Distance(circlePoint, point);

            return distance <= radius;
        }

        /// <summary>
        /// Fetches with type 2, which uses SearchResSize for resources, then keeps tiles of the
        /// same group and level. Resources also need the matching resource type and no owner;
        /// monsters need the matching type and quality. It hands back the closest tile, or null
        /// when none match or the type is role_show.
        /// </summary>
        public void FindNearestTypeTileData(MapTileView mapView, MapInfoType curInfoType, int infoDetailType, int lv, int dataQuality, CallBack<MapTileData> onComplete)
        {
            GetNowTypeInfoList(mapView, curInfoType, (mapTileDatas) =>
            {
                List<MapTileData> filterTileData = new List<MapTileData>();
                for (int i = 0; i < mapTileDatas.Count; i++)
                {
                    MapTileData tileData = mapTileDatas[i];
                    if (tileData != null)
                    {
                        MapInfoType type = MapModel.Instance.GetSameMapInfoType(tileData.Type);
                        // Compares the grouped types, so a monsterBoss request matches the
                        // monster group that GetNowTypeInfoList lists for it.
                        if (type == MapModel.Instance.GetSameMapInfoType(curInfoType) && tileData.Lv == lv)
                        {
                            switch (type)
                            {
                                case MapInfoType.resource:
                                    MapTileResourceData resourceData = tileData as MapTileResourceData;
                                    if (resourceData != null)
                                    {
                                        if ((int)resourceData.MapResType == infoDetailType)
                                        {
                                            if (string.IsNullOrEmpty(resourceData.OwnerInfo?.Nickname))
                                            {
                                                filterTileData.Add(tileData);
                                            }
                                        }
                                    }
                                    break;
                                case MapInfoType.monster:
                                    // This is a direct cast, so every tile grouped as monster must
                                    // be MapTileMonsterData.
                                    MapTileMonsterData monsterData = (MapTileMonsterData)tileData;
                                    if ((int)monsterData.MonsterType == infoDetailType)
                                    {

                                        if ((int)monsterData.MonsterQuality == dataQuality)
                                        {
                                            filterTileData.Add(tileData);
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }

                // Sorting by the distance MapModel measures between the city and each tile puts
                // the nearest tile first.
                filterTileData = filterTileData.OrderBy((data) =>
                {
                    return MapModel.Instance.GetDistance_MyCityAndCur(mapView, data);
                }).ToList();

                if (onComplete != null)
                {
                    onComplete(filterTileData.Count > 0 ? filterTileData[0] : null);
                }
            }, 2);
        }


        #region 排序
        /// <summary>
        /// Returns a new sorted list; the list passed in keeps its order.
        /// </summary>
        public List<MapTileData> SortDataList(MapTileView mapTileView, List<MapTileData> _dataList)
        {
            _dataList = _dataList.OrderBy((data) =>
            {
                return MapModel.Instance.GetDistance_MyCityAndCur(mapTileView, data);

            }).ToList();
            return _dataList;
        }

        //移除A列表和B列表相同的资源ID
        public List<MapTileData> RemoveAListSameBListData(List<MapTileData> aList, List<MapTileData> blist)
        {
            // Works on a copy of aList, walking backward so RemoveAt does not skip the next item.
            // Tiles match on equal u and v, and blist is never changed.
            List<MapTileData> returnList = new List<MapTileData>(aList);

            for (int i = returnList.Count - 1; i >= 0; i--)
            {
                for (int j = 0; j < blist.Count; j++)
                {
                    MapTileData excludedTile = blist[j];
                    MapTileData returnedTile = returnList[i];
                    if (excludedTile.u == returnedTile.u && excludedTile.v == returnedTile.v)
                    {
                        returnList.RemoveAt(i);
                        break;
                    }
                }
            }
            return returnList;

        }
        #endregion


        public override void Dispose()
        {
            base.Dispose();
            instence = null;
        }
    }
}
