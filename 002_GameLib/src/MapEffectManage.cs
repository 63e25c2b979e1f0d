/*
 * Keeps the short-lived and per-tile visuals of the world map: monsters, protection shields, city
 * skins, march lines, fight smoke and stones, clouds and shadows, building territory tiles, tower
 * volleys and construction effects. Most creators follow one pattern. They reserve a null entry in
 * a dictionary keyed by MapUtils.UVToInt, take an object from a matching pool list or load a
 * prefab through ResourceTool, and in the load callback check again that the tile is still live
 * and the entry still exists before placing the object. Clear methods undo this by parking objects
 * under a hidden cache container and adding them to a pool, or by destroying them, and then
 * removing the entry; a removed entry also tells a pending load to throw its result away.
 * InitEffectGroupPiont must run before any creator, because creators read mapView and parent into
 * the containers it builds; ClearData empties the bookkeeping, removes three timers and disposes
 * the loader, and Dispose drops the singleton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HonorFore.Loader;
using HonorFore.Asset;
using HonorCore;
using HonorCore.Misc;
using HonorCore.Time;
using HonorCore.Config;
using HonorCore.Net;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.Components;
using HonorFore.App;
using static UnityEngine.Object;

namespace GameLib
{
    public class MapEffectManage
    {
        /// <summary>
        /// Cap on how many march lines for other players' armies may exist, counting prefab loads
        /// still in flight. It is parsed once from the MapArmyShowCount global when the instance is
        /// built. Lines for the player's own armies ignore it in UpdateMapLine.
        /// </summary>
        public readonly int maxLineCount;
        /// <summary>
        /// Distance limit used by RemoveMapLineForLastPos. Another player's line is destroyed when
        /// the floored distance from the view point to its march segment exceeds this value. Read
        /// from the MapArmyShowDis global.
        /// </summary>
        public readonly int mapLineMaxDistanceOutScreen;
        /// <summary>
        /// Monster object per tile key, the MapUtils.UVToInt value of u and v. A key mapped to null
        /// marks a prefab load that is still pending, which is how CreateMonster avoids starting a
        /// second load for the same tile.
        /// </summary>
        public Dictionary<int,GameObject> monsterDir = new Dictionary<int, GameObject>();    
        /// <summary>
        /// Inactive monsters ready for reuse. CreateMonster takes index 0 before it loads a new
        /// prefab, and ClearPosMonster and PlayMonsterDead put objects back.
        /// </summary>
        public List<GameObject> monsterPool = new List<GameObject>();       //怪物池
        public Dictionary<string, Material> materialDic = new Dictionary<string, Material>();   //缓存的球形材质球
        #region 监听 Msec
        private static MapEffectManage instance;
        /// <summary>
        /// Created on first access. Dispose sets the backing field to null, so the next access
        /// builds a new manager with empty dictionaries and reads its globals again.
        /// </summary>
        public static MapEffectManage Inst
        {
            get
            {
                return instance ?? (instance = new MapEffectManage());
            }
        }
        #endregion
        #region Model类型

        /// <summary>
        /// Per-family containers that InitEffectGroupPiont builds under the map view's effect
        /// group. They stay null until that method runs, so it has to be called before the create
        /// methods.
        /// </summary>
        private Transform monsterGroup;
        private Transform spyGroup;
        private Transform protectGroup;
        private Transform cityDamageGroup;
        private Transform skinGroup;
        private Transform mapLineGroup;
        private Transform fightGroup;
        private Transform ResCollectFlag;
        private Transform buildingAreaGroup;
        private Transform socBuildingAreaGroup;
        private Transform townTowerEffectGroup;
        private Transform mapBuildingBuildingEffect;
        private Transform mapTileAreaGroup;
        private Transform mapNightLightGroup;
        private Transform mapFogGroup;
        private Transform mapTownFightGroup;
        private Transform mapCloudGroup;
        private Transform mapCloudShadowGroup;
        /// <summary>
        /// Holds pooled objects. InitEffectGroupPiont deactivates it, so anything reparented here
        /// is hidden even if its own active flag stays on. The skin, volley, territory,
        /// construction, tile-area and night-light clear methods reparent here without
        /// deactivating.
        /// </summary>
        private Transform cachePoolGroup;

        /// <summary>
        /// Reads both line limits as integers from global definitions and creates the loader used
        /// for monster materials and the territory material. Nothing touches the scene until
        /// InitEffectGroupPiont.
        /// </summary>
        private MapEffectManage()
        {
            maxLineCount = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.MapArmyShowCount));
            mapLineMaxDistanceOutScreen = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.MapArmyShowDis));
            loader = new AorLoader();
        }

        ~MapEffectManage()
        {
        }

        /// <summary>
        ///  初始化 挂点
        /// </summary>
        public void InitEffectGroupPiont(MapTileView _mapView)
        {
            // Stores the view that later placements read from: live tiles, zoom mode and camera.
            // Calling this again builds a second set of containers, and the fields then point only
            // at the new ones.
            mapView = _mapView;
            cachePoolGroup = new GameObject("cachePool#").transform;
            cachePoolGroup.SetParent(mapView.effectGroup, false);
            cachePoolGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;
            cachePoolGroup.gameObject.SetActive(false);

            // Most containers copy the effect group's layer. Many creators then copy the
            // container's layer onto each placed object, because Unity does not pass a parent's
            // layer down to its children.
            monsterGroup = new GameObject("monsters#").transform;
            monsterGroup.SetParent(mapView.effectGroup, false);
            monsterGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;

            spyGroup = new GameObject("spy#").transform;
            spyGroup.SetParent(mapView.effectGroup, false);
            spyGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;

            protectGroup = new GameObject("protect#").transform;
            protectGroup.SetParent(mapView.effectGroup, false);
            protectGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;

            skinGroup = new GameObject("CitySkin#").transform;
            skinGroup.SetParent(mapView.effectGroup, false);
            skinGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;

            mapLineGroup = new GameObject("mapLine#").transform;
            mapLineGroup.SetParent(mapView.effectGroup, false);
            mapLineGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;

            fightGroup = new GameObject("fightGroup#").transform;
            fightGroup.SetParent(mapView.effectGroup, false);
            fightGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;

            ResCollectFlag = new GameObject("ResCollectFlag#").transform;
            ResCollectFlag.SetParent(mapView.effectGroup, false);
            ResCollectFlag.gameObject.layer =mapView.effectGroup.gameObject.layer;

            buildingAreaGroup = new GameObject("BuildingAreaGroup#").transform;
            buildingAreaGroup.SetParent(mapView.effectGroup, false);
            // The territory, attack-point, volley and construction containers take the layer of
            // the map view object itself, not the layer of its effect group.
            buildingAreaGroup.gameObject.layer =mapView.gameObject.layer;

            socBuildingAreaGroup = new GameObject("SocBuildingAreaGroup#").transform;
            socBuildingAreaGroup.SetParent(mapView.effectGroup, false);
            socBuildingAreaGroup.gameObject.layer =mapView.gameObject.layer;

            townTowerEffectGroup = new GameObject("TownTowerEffectGroup#").transform;
            townTowerEffectGroup.SetParent(mapView.effectGroup, false);
            townTowerEffectGroup.gameObject.layer = mapView.gameObject.layer;

            mapBuildingBuildingEffect = new GameObject("MapBuildingBuildEffectGroup#").transform;
            mapBuildingBuildingEffect.SetParent(mapView.effectGroup, false);
            mapBuildingBuildingEffect.gameObject.layer =mapView.gameObject.layer;

            mapTileAreaGroup = new GameObject("mapTileAreaGroup#").transform;
            mapTileAreaGroup.SetParent(mapView.effectGroup, false);
            // Special tile areas use layer index 2, which Unity reserves for its built-in Ignore
            // Raycast layer.
            mapTileAreaGroup.gameObject.layer = 2;

            mapNightLightGroup = new GameObject("mapNightLightGroup#").transform;
            mapNightLightGroup.SetParent(mapView.effectGroup, false);
            mapNightLightGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;

            mapFogGroup = new GameObject("mapFogGroup#").transform;
            mapFogGroup.SetParent(mapView.effectGroup, false);
            mapFogGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;

            mapTownFightGroup = new GameObject("mapTownFightGroup#").transform;
            mapTownFightGroup.SetParent(mapView.effectGroup, false);
            mapTownFightGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;

            mapCloudGroup = new GameObject("mapCloudGroup#").transform;
            mapCloudGroup.SetParent(mapView.effectGroup, false);
            mapCloudGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;

            cityDamageGroup = new GameObject("cityDamageGroup#").transform;
            cityDamageGroup.SetParent(mapView.effectGroup,false);
            cityDamageGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;
        }

        #endregion

        #region  ProtectDir;

        /// <summary>
        /// Damage-smoke object per tile key for CreateInjured; the value is null while its prefab
        /// loads.
        /// </summary>
        private Dictionary<int, GameObject> InjuredDir = new Dictionary<int, GameObject>();
        /// <summary>
        /// Protection shield per tile key. Null marks a load in flight, and removing the key makes
        /// that load's callback destroy its result.
        /// </summary>
        private Dictionary<int, GameObject> ProtectDir = new Dictionary<int, GameObject>();
        /// <summary>
        /// Deactivated shields kept under the pool container; CreateProtect takes index 0 and
        /// ClearProtect appends.
        /// </summary>
        private List<GameObject> ProtectList = new List<GameObject>(); //预存保护罩特效池

        //区域罩
        private Dictionary<int, GameObject> cityFightStoneDir = new Dictionary<int, GameObject>();

        #endregion

        #region SkinEffect

        private const string ZhengChaEffectPath = "Effect/Ui_effect/zhenchazhucheng_effect/zhenchazhucheng_effect";
        private const string ProtectEffectPath = "Effect/uiEffect/Mianzhan_fanghuzhao/Mianzhan_zhaozi_1";

        /// <summary>
        /// Public entry for the scout effect at tile (u, v). Each call loads a fresh object, with
        /// no pooling and no check for an effect already on the tile.
        /// </summary>
        public void ShowSpyEffect(int u, int v)
        {
            CreateSpyEffect(u, v);
        }

        private void CreateSpyEffect(int u, int v)
        {
            ResourceTool.CreatObj(ZhengChaEffectPath, delegate (GameObject res)
            {
                if (null == res)
                {
                    return;
                }

                // The load can finish after the view has moved. If the tile is now outside the
                // area or no longer live, the effect is destroyed instead of placed.
                if (this == null || mapView == null || mapView.IsOutArea(u, v))
                {
                    Destroy(res);
                    return;
                }
                TileDataInfo liveTile = mapView.GetLiveTile(u, v, true);
                if (liveTile == null)
                {
                    Destroy(res);
                    return;
                }
                res.name = string.Format("spy{0}_{1}", u, v);
                res.transform.SetParent(spyGroup);
                // Anchors on the live tile's child named tile#, the reference point that the skin,
                // volley and construction effects also use.
                res.transform.position = liveTile.transform.Find("tile#").position;
                // A uniform scale of 0.008 shrinks the prefab to the map's size; the bird object
                // uses the same factor.
                res.transform.localScale = Vector3.one * 0.008f;
                // Unity destroys the scout effect 5 seconds after placement, so no clear method
                // exists for it.
                Destroy(res, 5);
            }, ELoadType.Default);
        }
        #endregion

        #region InjuredClick

        /// <summary>
        /// Adds damage smoke to a tile only when a fight effect config exists for type; otherwise
        /// the call does nothing. Only the first call per tile key loads anything. Later calls
        /// while the key exists, whether loaded or pending, do nothing, so a new tower state
        /// reaches the smoke only after ClearInjured.
        /// </summary>
        public void CreateInjured(MapTileData _data, int type, CityTowerDamageState _state)
        {
            if (!ConfigManager.Instance.IsExistConfigFromDic<MapFightEffectConfig>((long)type))
            {
                return;
            }
            MapFightEffectConfig mapFightEffectConfig = ConfigManager.Instance.GetConfigFromDic<MapFightEffectConfig>((long)type); 
            string targetPath = mapFightEffectConfig.fightPath;
            // Key used both in the dictionary and as the object's name; ClearInjured must receive
            // the same UVToInt value.
            int key = MapUtils.UVToInt(_data.u, _data.v);
            if (!InjuredDir.ContainsKey(key))
            {
                InjuredDir.Add(key, null);                             //首次创建
                ResourceTool.CreatObj(targetPath, delegate (GameObject res)
                {
                    if (null == res)
                    {
                        return;
                    }

                    if (this == null || mapView == null || cityDamageGroup == null)
                    {
                        UnityEngine.Object.Destroy(res);
                        return;
                    }
                    // Removing the reserved key when the tile has left the view lets a later call
                    // start a fresh load.
                    if (mapView.IsOutArea(_data.u, _data.v))
                    {
                        InjuredDir.Remove(key);
                        Destroy(res);
                        return;
                    }
                    TileShowInfo liveTile = mapView.GetLiveTile(_data.u, _data.v);
                    if (liveTile == null)
                    {
                        InjuredDir.Remove(key);
                        Destroy(res);
                        return;
                    }
                    if (!InjuredDir.ContainsKey(key))
                    {
                        // 等待加载过程中被删除
                        Destroy(res);
                        return;
                    }
                    // A non-null value means another object already filled the slot. That object
                    // is destroyed so one smoke object stays per tile.
                    if (InjuredDir[key] != null)
                    {
                        Destroy(InjuredDir[key]);
                    }
                    res.name = key.ToString();
                    res.layer = cityDamageGroup.gameObject.layer;
                    res.transform.position = liveTile.ShowTile.position;
                    res.transform.localScale = Vector3.one;
                    // Before the object is stored, each child slot of the prefab is refilled with
                    // the smoke that matches the tower state.
                    CreateFightEffect(_state, res.transform);
                    InjuredDir[key] = res;
                }, ELoadType.Default, true, cityDamageGroup);
            }
        }

        /// <summary>
        /// Empties each direct child of _tran and, when the state maps to a path, attaches a
        /// continuous effect under it. For other states the children are only emptied. A null
        /// transform is ignored.
        /// </summary>
        private void CreateFightEffect(CityTowerDamageState _state, Transform _tran)
        {
            if (_tran == null)
            {
                return;
            }
            string path = GetOtherPlayerTowerPath(_state);
            for (int i = 0; i < _tran.childCount; i++)
            {
                Transform child = _tran.GetChild(i);
                UIUtils.ClearChildren(child);
                if (path != string.Empty)
                {
                    GameUtils.CreateContinueEffect(path, child);
                }
            }
        }

        /// <summary>
        /// Damage and Risk each map to their own smoke prefab path. Every other state returns
        /// string.Empty, which CreateFightEffect treats as "no effect".
        /// </summary>
        private string GetOtherPlayerTowerPath(CityTowerDamageState _state)
        {
            string path = string.Empty;
            switch(_state)
            {
                case CityTowerDamageState.Damage:
                    path = DamageFightEffectPath;
                    break;
                case CityTowerDamageState.Risk:
                    path = RiskFightEffectPath;
                    break;
            }
            return path;
        }





        /// <summary>
        /// Destroys the smoke object, since smoke is not pooled, and drops the key. Dropping a null
        /// entry also cancels a pending load, whose callback then finds the key missing.
        /// </summary>
        public void ClearInjured(int key)
        {
            if (InjuredDir.ContainsKey(key))
            {
                if (InjuredDir[key] != null)
                {
                    Destroy(InjuredDir[key]);
                }
                InjuredDir.Remove(key);
            }
        }
        /// <summary>
        /// Shows the protection shield on a tile once per tile key. A pooled shield is reused at
        /// once when one is available; otherwise the prefab loads and its callback repeats the
        /// live-tile checks. Player cities drawn in UIShow zoom mode get no shield on either path.
        /// </summary>
        public void CreateProtect(MapTileData _data, int type)
        {

            // Base size comes from the sprite size of the tile type; it sets both the scale and
            // the upward offset below.
            int showSize = TileMapData.GetDataSpriteSize(type);
            MapTileTownData townData = _data as MapTileTownData;
            int key = MapUtils.UVToInt(_data.u, _data.v);
            if (!ProtectDir.ContainsKey(key))
            {
                ProtectDir.Add(key, null);                             //首次创建
                // Pool hit: the shield is placed now, so the live tile is fetched at once. If the
                // tile is missing, or is a player city in UIShow mode, the reservation is undone
                // and the pooled shield stays in the pool.
                if (ProtectList.Count > 0)                         //判断预存池是否有可用的保护罩
                {
                    TileShowInfo liveTile = mapView.GetLiveTile(_data.u, _data.v, true);
                    if (liveTile == null || (liveTile._showType == TileMapZoomType.UIShow && TileMapData.IsPlayerCity((int)liveTile.spriteId)))
                    {
                        ProtectDir.Remove(key);
                        return;
                    }
                    // Takes the first pooled shield. It is reactivated and moved under
                    // protectGroup because ClearProtect left it inactive under the pool container.
                    GameObject item = ProtectList[0];
                    item.name = key.ToString();
                    item.gameObject.SetActive(true);
                    item.transform.SetParent(protectGroup);
                    item.gameObject.layer = protectGroup.gameObject.layer;
                    //特殊处理主城大小
                    if (townData != null && townData.spriteId == 254)
                    {
                        showSize = 5;
                    }
                    // Example: showSize 3 places the shield 10 units along -z and 0.65 × 3 = 1.95
                    // units up from the tile, at scale 3. A town with spriteId 254 always uses 5,
                    // which gives 3.25 units up and scale 5.
                    item.transform.position = liveTile.ShowTile.position + Vector3.back * 10f + Vector3.up * 0.65f * (float)showSize;
                    item.transform.localScale = Vector3.one * (float)showSize;
                    ProtectDir[key] = (item.gameObject);
                    ProtectList.RemoveAt(0);
                    return;
                }
                ResourceTool.CreatObj(ProtectEffectPath, delegate (GameObject res)
                {
                    if (null == res)
                    {
                        return;
                    }

                    if (this == null || mapView == null)
                    {
                        Destroy(res);
                        return;
                    }
                    // The load path tests camera intersection instead of IsOutArea. A shield that
                    // finishes loading for a tile just off screen is discarded and its key freed.
                    if (!mapView.IsCameraInter(_data.u, _data.v))
                    {
                        ProtectDir.Remove(key);
                        Destroy(res);
                        return;
                    }
                    TileShowInfo liveTile = mapView.GetLiveTile(_data.u, _data.v);
                    if (liveTile == null || (liveTile._showType == TileMapZoomType.UIShow && TileMapData.IsPlayerCity((int)liveTile.spriteId)))
                    {
                        ProtectDir.Remove(key);
                        Destroy(res);
                        return;
                    }
                    if (!ProtectDir.ContainsKey(key))
                    {
                        // 等待加载过程中被删除
                        Destroy(res);
                        return;
                    }
                    // If the slot was filled meanwhile, the older object is destroyed, not pooled,
                    // and this one replaces it.
                    if (ProtectDir[key] != null)
                    {
                        Destroy(ProtectDir[key].gameObject);
                    }
                    res.name = key.ToString();
                    res.transform.SetParent(protectGroup);
                    res.gameObject.layer = protectGroup.gameObject.layer;
                    //特殊处理主城大小
                    if (townData != null && townData.spriteId == 254)
                    {
                        showSize = 5;
                    }
                    res.transform.position = liveTile.ShowTile.position + Vector3.back * 10f + Vector3.up * 0.65f * (float)showSize;
                    res.transform.localScale = Vector3.one * (float)showSize;
                    ProtectDir[key] = (res);
                }, ELoadType.Default);
            }

        }


        /// <summary>
        /// Returns a shield to the pool only when the tile is no longer live, its model data is no
        /// longer a town, or the town is no longer protected. A live town that is still protected
        /// keeps its shield. Keys whose value is still null, meaning a load is pending, are left as
        /// they are.
        /// </summary>
        public void ClearProtect(int key)
        {
            if (ProtectDir.ContainsKey(key) && ProtectDir[key] != null)
            {
                // IntToUV reverses the key built by UVToInt and gives back the tile coordinates
                // for the live-tile lookup.
                Vector2 uvpos = MapUtils.IntToUV(key);
                int u = (int)uvpos.x;
                int v = (int)uvpos.y;
               
                TileDataInfo liveTile = mapView.GetLiveTile(u, v, true);
                //死掉的直接加入池子

                //先做判断
                if (liveTile == null)
                {
                    // Pooling takes four steps: park under the hidden container, deactivate,
                    // append to ProtectList and forget the key. The two branches below repeat the
                    // same steps.
                    ProtectDir[key].transform.SetParent(cachePoolGroup);
                    ProtectDir[key].gameObject.SetActive(false);
                    ProtectList.Add(ProtectDir[key]);
                    ProtectDir.Remove(key);
                    return;
                }

                // Reads the tile's current model data, so the decision reflects any change since
                // the shield was made.
                MapTileData data = MapModel.Instance.GetMapTileData(key);
                MapTileTownData _townData = data as MapTileTownData; 
                if (_townData == null)
                {
                    ProtectDir[key].transform.SetParent(cachePoolGroup);
                    ProtectList.Add(ProtectDir[key]);
                    ProtectDir[key].gameObject.SetActive(false);
                    ProtectDir.Remove(key);
                    return;
                }
                if (!_townData.IsProtect())
                {
                    ProtectDir[key].transform.SetParent(cachePoolGroup);
                    ProtectDir[key].gameObject.SetActive(false);
                    ProtectList.Add(ProtectDir[key]);
                    ProtectDir.Remove(key);
                    return;
                }
            }
        }

        #endregion

        #region CityEffect
        /// <summary>
        /// 创建城池战斗攻陷效果
        /// </summary>
        /// <param name="_infoSid"></param>
        public void CreateFightTownEffect(long _infoSid)
        {
          
            // The key comes from the first two UVCoord entries of the town config. An unknown
            // _infoSid returns before any state is touched.
            int key = 0;
            if (ConfigManager.Instance.IsExistConfigFromDic<MapAreaTownConfig>(_infoSid))
            {
                MapAreaTownConfig combatAndNpcConfig = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(_infoSid);
                key = MapUtils.UVToInt(combatAndNpcConfig.UVCoord[0], combatAndNpcConfig.UVCoord[1]);
            }
            else
            {
                return;
            }
            // The first call for a town loads the stone prefab named by the fight effect config
            // for its mapShowType. Later calls reuse the stored object and roll a new burst of
            // rock effects on it.
            if (!cityFightStoneDir.ContainsKey(key))
            {
                if (ConfigManager.Instance.IsExistConfigFromDic<MapAreaTownConfig>(_infoSid))
                {
                    MapAreaTownConfig combatAndNpcConfig = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(_infoSid);
                    MapFightEffectConfig mapFightEffectConfig = ConfigManager.Instance.GetConfigFromDic<MapFightEffectConfig>((long)combatAndNpcConfig.mapShowType);
                    string fightPath = mapFightEffectConfig.stoneEffectPath;
                    Vector2 pos = MapUtils.IntToUV(key);
                    int u = (int)pos.x;
                    int v = (int)pos.y;
                    // Reserves the key with null, so repeated calls during the load reach the else
                    // branch and, finding null, do nothing.
                    cityFightStoneDir[key] = null;
                    ResourceTool.CreatObj(fightPath, delegate (GameObject res)
                    {
                        if (null == res)
                        {
                            return;
                        }

                        if (this == null || mapView == null)
                        {
                            Destroy(res);
                            return;
                        }
                        if (mapView.IsOutArea(u, v))
                        {
                            cityFightStoneDir.Remove(key);
                            Destroy(res);
                            return;
                        }
                        TileShowInfo liveTile = mapView.GetLiveTile(u, v);
                        if (liveTile == null)
                        {
                            cityFightStoneDir.Remove(key);
                            Destroy(res);
                            return;
                        }
                        if (!cityFightStoneDir.ContainsKey(key))
                        {
                            // 等待加载过程中被删除
                            Destroy(res);
                            return;
                        }
                        if (cityFightStoneDir[key] != null)
                        {
                            Destroy(cityFightStoneDir[key]);
                        }
                        res.name = key.ToString();
                        // Copies the town-fight container's layer and snaps to the tile's ShowTile
                        // position before the first burst starts.
                        res.gameObject.layer = mapTownFightGroup.gameObject.layer;
                        res.transform.position = liveTile.ShowTile.position;
                        ShowTownFightEffect(res.transform);
                        cityFightStoneDir[key] = res;
                    }, ELoadType.Default, true, mapTownFightGroup.transform);


                }
            }
            else
            {
                if(cityFightStoneDir[key] != null)
                {
                    ShowTownFightEffect(cityFightStoneDir[key].transform);
                }
            }
        }

        /// <summary>
        /// Picks a random count from 1 to childCount inclusive; Random.Range with int bounds
        /// excludes the upper one, hence the +1. For each of the first that many children that are
        /// empty, one rock effect is scheduled after a random delay of 0 to 1.5 seconds. A
        /// transform with no children does nothing.
        /// </summary>
        private void ShowTownFightEffect(Transform _tran)
        {
            if (_tran.childCount == 0)
            {
                return;
            }
            int wantFightNum = UnityEngine.Random.Range(1, _tran.childCount+1);
            for (int i = 0; i < wantFightNum; i++)
            {
                Transform child = _tran.GetChild(i);
                if (child.childCount <= 0)
                {
                    float t = UnityEngine.Random.Range(0f, 1.5f);
                    TimerManager.AddTimer(t, delegate () {
                        GameUtils.ShowEffectWithCaller(MapTownFightEffectPath, 8, child,this, delegate (GameObject go)
                        {
                            // Another effect may already sit under the same child when this one
                            // arrives. A child with more than one effect loses the new one;
                            // otherwise the effect is centred on the child.
                            if(this == null || child.childCount > 1)
                            {
                                Destroy(go);
                                return;
                            }
                            go.transform.localPosition = Vector3.zero;
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Destroys the town's stone effect and forgets the key when the tile is no longer live,
        /// the data is no longer a town, or the town has left the Fighting state. A town still
        /// fighting keeps its effect. Nothing is pooled.
        /// </summary>
        public void ClearCityFightEffect(int key)
        {
            if(cityFightStoneDir.ContainsKey(key))
            {
                Vector2 uvpos = MapUtils.IntToUV(key);
                int u = (int)uvpos.x;
                int v = (int)uvpos.y;

                TileDataInfo liveTile = mapView.GetLiveTile(u, v,true);
                //死掉的直接加入池子

                //先做判断
                if (liveTile == null)
                {
                    if (cityFightStoneDir[key] != null)
                    {
                        Destroy(cityFightStoneDir[key]);
                    }
                    cityFightStoneDir.Remove(key);
                    return;
                }

                MapTileData data = MapModel.Instance.GetMapTileData(key);
                MapTileTownData _townData = data as MapTileTownData;
                if (_townData == null)
                {
                    if (cityFightStoneDir[key] != null)
                    {
                        Destroy(cityFightStoneDir[key]);
                    }
                    cityFightStoneDir.Remove(key);
                    return;
                }

                if (_townData.State != MapCityState.Fighting)
                {
                    if(cityFightStoneDir[key] != null)
                    {
                        Destroy(cityFightStoneDir[key]);
                    }
                    cityFightStoneDir.Remove(key);
                    return;
                }
            }
        }
        /// <summary>
        /// Cache of season sprites keyed by the texture path taken from a skin config, so later
        /// requests for that path skip the load.
        /// </summary>
        private Dictionary<string, Sprite> citySkinSprite = new Dictionary<string, Sprite>();
        /// <summary>
        /// Asset name reported by the latest skin LoadAll; ClearData releases it.
        /// </summary>
        private string citySkinSpriteAssetName;
        const string citySkinSpriteFloderPath = "Effect/Scenes_effect/chengchitexiao_effect/";
        /// <summary>
        /// Only role_show tiles that have other-player info and a non-default skin get a skin. The
        /// sprite for the current season is fetched, possibly after a load, and then the skin
        /// object is created or reused.
        /// </summary>
        public void CheckAndCreateCitySkin(MapTileData tileData)
        {
            if (tileData.Type != MapInfoType.role_show)
            {
                    return;
            }
            MapTileRoleData info = tileData as MapTileRoleData;
            if (info.OtherplayerInfo == null)
            {
                return;
            }
            if (info.OtherplayerInfo.MpaCitySkinConfig.IsDefaultSkin)
            {
                return;
            }
            GetCitySkinSeasonSprite(info.OtherplayerInfo.MpaCitySkinConfig, (_sprite) =>
            {
                CreateCitySkinEffect(info, _sprite);
            });
        }

        /// <summary>
        /// Parses the config value as entries separated by '|', each of the form seasonId+path, and
        /// picks the path whose id equals the current season's id. Example: value "1+a|2+b" with
        /// season id 2 selects "b". When nothing matches, a warning is logged and the callback is
        /// never called.
        /// </summary>
        public void GetCitySkinSeasonSprite(ResSkinConfig _config, CallBack<Sprite> _callback)
        {
            SeasonConfig sConfig = SeasonModel.Instance.GetCurSeasonConfig();

            string[] seasonEntries =  _config.value.Split('|');
            
            string texturePath = "";
            for (int i = 0; i < seasonEntries.Length; i++)
            {
                string[] pair = seasonEntries[i].Split('+');
                if (StringUtils.Str2Long(pair[0]) == sConfig.id)
                {
                    texturePath = pair[1];
                    break;
                }
            }
            if (string.IsNullOrEmpty(texturePath))
            {
                Log.Warning("SkinConfig value Error:" + _config.value);
                return;
            }
            // On a cache miss every sprite under the folder plus path is loaded and the last one
            // in the returned array is kept. On a hit the callback runs at once, before this
            // method returns.
            if (!citySkinSprite.ContainsKey(texturePath))
            {
                ResourceTool.LoadAll<Sprite>(citySkinSpriteFloderPath + texturePath, (name, sp) =>
                {
                    citySkinSpriteAssetName = name;
                    if (sp.Length != 0)
                    {
                        citySkinSprite[texturePath] = sp[sp.Length - 1];
                    }
                    _callback(citySkinSprite[texturePath]);
                });
            }
            else
            {
                _callback(citySkinSprite[texturePath]);
            }
        }
        /// <summary>
        /// Places the skin object for a role tile, keyed by tile and named after the skin config
        /// id. The name records which skin the object shows, so a tile is rebuilt only when it has
        /// no entry, a null entry, or an object whose name differs from the current id.
        /// </summary>
        private void CreateCitySkinEffect(MapTileRoleData _data,Sprite _texture)
        {
            int key = MapUtils.UVToInt(_data.u, _data.v);
            // Local offset for the skin's first child; it moves the art 10 units down from the
            // tile anchor.
            Vector3 pos = new Vector3(0f, -10f, 0f);
            long id = _data.OtherplayerInfo.MpaCitySkinConfig.id;
            string _idstr = id.ToString();
            if (!citySkinDir.ContainsKey(key) || citySkinDir[key] == null || citySkinDir[key].name != _idstr)
            {
                if (!citySkinDir.ContainsKey(key))
                {
                    citySkinDir.Add(key, null); //首次创建
                }              
                else
                {
                    // The old skin goes back to the pool and its entry is reset to null before a
                    // replacement is chosen.
                    ClearCitySkinEffect(_data.GetPosInt);
                    citySkinDir[key] = null;
                }
                 // The pool lookup matches by name, so only an object that already showed this
                 // exact skin id is reused. Otherwise the prefab at the config's first path is
                 // loaded.
                 GameObject _cache = citySkinList.Find((v)=> { return v.name == _idstr; });
                if (_cache != null)
                {
                    TileDataInfo liveTile = mapView.GetLiveTile(_data.u, _data.v, true);
                    if (liveTile == null)
                    {
                        return;
                    }
                    _cache.name = _idstr;
                    _cache.transform.SetParent(skinGroup);
                    _cache.gameObject.layer = skinGroup.gameObject.layer;
                    _cache.transform.position = liveTile.transform.Find("tile#").position;
                    _cache.transform.GetChild(0).localPosition = pos;
                    // The sprite is white by day. At night it takes the PlayerCity night colour
                    // from DayAndNightModel.
                    Color _tintColor = Color.white;
                    if (MapModel.Instance.IsNightMap)
                    {
                        _tintColor = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.PlayerCity);
                    }
                    // The art lives on the SpriteRenderer at effect/plane_3a; both pooled and
                    // newly loaded skins need that path in the prefab.
                    SpriteRenderer spriteRenderer = _cache.transform.Find("effect/plane_3a").GetComponent<SpriteRenderer>();
                    spriteRenderer.sprite = _texture;
                    spriteRenderer.color = _tintColor;
                    citySkinDir[key] = _cache.gameObject;
                    citySkinList.Remove(_cache);
                    return;
                }
              string path = _data.OtherplayerInfo.MpaCitySkinConfig.path[0];
                   
                ResourceTool.CreatObj(path, (res) =>
                {  
                    if (null == res)
                    {
                        return;
                    }

                    if (this == null || mapView == null)
                    {
                        Destroy(res);
                        return;
                    }
                    if (mapView.IsOutArea(_data.u, _data.v))
                    {
                        citySkinDir.Remove(key);
                        Destroy(res);
                        return;
                    }
                    TileDataInfo liveTile = mapView.GetLiveTile(_data.u, _data.v);
                    if (liveTile == null)
                    {
                        citySkinDir.Remove(key);
                        Destroy(res);
                        return;
                    }
                    if (!citySkinDir.ContainsKey(key))
                    {
                        // 等待加载过程中被删除
                        Destroy(res);
                        return;
                    }
                    if (citySkinDir[key] != null)
                    {
                        Destroy(citySkinDir[key]);
                    }
                    res.name = _idstr;
                    res.transform.SetParent(skinGroup);
                    res.gameObject.layer = skinGroup.gameObject.layer;
                    res.transform.position = liveTile.transform.Find("tile#").position;
                    res.transform.GetChild(0).localPosition = pos;
                    Color _tintColor = Color.white;
                    if (MapModel.Instance.IsNightMap)
                    {
                        _tintColor = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.PlayerCity);
                    }
                    SpriteRenderer spriteRenderer = res.transform.Find("effect/plane_3a").GetComponent<SpriteRenderer>();
                    spriteRenderer.sprite = _texture;
                    spriteRenderer.color = _tintColor;
                    citySkinDir[key] = res;
                }, ELoadType.Default);
            }
        }

        /// <summary>
        /// Moves the skin under the hidden pool container and into citySkinList for reuse by name.
        /// The object stays active and is hidden only by its parent. The key is removed even when
        /// its value is null.
        /// </summary>
        public void ClearCitySkinEffect(int key)
        {
            if (citySkinDir.ContainsKey(key))
            {
                if (citySkinDir[key] != null)
                {
                    citySkinDir[key].transform.SetParent(cachePoolGroup);
                    citySkinList.Add(citySkinDir[key]);
                }
                citySkinDir.Remove(key);
            }
        }
        /// <summary>
        /// Returns every tracked skin to the pool by calling ClearCitySkinEffect over a copy of the
        /// keys, because that method removes entries during the loop.
        /// </summary>
        public void ClearAllCitySkinEffect(int key)
        {
            List<int> ListKeys = new List<int>(citySkinDir.Keys);
            for (int i = 0; i < ListKeys.Count; i++)
            {
                ClearCitySkinEffect(ListKeys[i]);
            }
        }

        #endregion
        #region  MonsterClick



        /// <summary>
        /// Shows the monster for tile (u, v) once per key. Tiles without model data, or whose data
        /// is neither a normal monster nor a boss, are ignored. For a key already present, the
        /// existing object is only shown or hidden to match the zoom mode: active in Normal,
        /// inactive otherwise.
        /// </summary>
        public void CreateMonster(int u, int v)
        {
            int key = MapUtils.UVToInt(u, v);
            if (!monsterDir.ContainsKey(key))
            {
                MapTileData tileData = MapModel.Instance.GetMapTileData(key);
                if (tileData == null)
                {
                    return;
                }
                MapMonsterConfig config = null;
                if(tileData is MapTileMonsterData)
                {
                    config = (tileData as MapTileMonsterData).Config;
                }else if(tileData is MapTileMonsterBossData)
                {
                    config = (tileData as MapTileMonsterBossData).Config;
                }else 
                {
                    return;
                }

                monsterDir.Add(key, null);                            //首次创建

                if (monsterPool.Count > 0)                         //判断预存池是否有可用的怪物
                {
                    // A pooled monster skips the load but still needs the live tile now. If the
                    // tile is missing, the reservation is dropped and the pooled object stays in
                    // the pool.
                    TileDataInfo liveTile = mapView.GetLiveTile(u, v, true);
                    if (liveTile == null)
                    {
                        monsterDir.Remove(key);
                        return;
                    }
                    // The object leaves the pool before InitMonster runs, so it cannot be handed
                    // out twice.
                    GameObject item = monsterPool[0];
                    monsterPool.RemoveAt(0);

                    InitMonster(item, u,v,key,liveTile,config);

                }
                else
                {
                    // With an empty pool the shared monster prefab loads. The callback repeats the
                    // area, live-tile and reservation checks before InitMonster.
                    ResourceTool.CreatObj(MonsterPrefabPath, delegate (GameObject res)
                    {
                        if (null == res)
                        {
                            return;
                        }

                        if (this == null)
                        {
                            Destroy(res);
                            return;
                        }

                        if (mapView == null)
                        {
                            Destroy(res);
                            return;
                        }
                        if (mapView.IsOutArea(u, v))
                        {
                            monsterDir.Remove(key);
                            Destroy(res);
                            return;
                        }
                        TileDataInfo liveTile = mapView.GetLiveTile(u, v);
                        if (liveTile == null)
                        {
                            monsterDir.Remove(key);
                            Destroy(res);
                            return;
                        }
                        if (!monsterDir.ContainsKey(key))
                        {
                            // 等待加载过程中被删除
                            Destroy(res);
                            return;
                        }

                        InitMonster(res, u,v,key,liveTile,config);
                    });
                }
            }
            else
            {
                GameObject effect = monsterDir[key];

                if (effect != null)
                {
                    effect.gameObject.SetActive(mapView.mShowType == TileMapZoomType.Normal);
                }
            }
        }

        #region 怪物材质

        
        /// <summary>
        /// Loaded monster materials by asset path, shared by monsters that use the same path;
        /// ClearData empties it.
        /// </summary>
        private Dictionary<string, Material> monsterMaterialRef = new Dictionary<string, Material>();
        /// <summary>
        /// Calls the callback at once on a cache hit. Otherwise it loads through the loader, caches
        /// the material under its path and then calls back.
        /// </summary>
        private void GetAndCacheMonsterMaterial(string materialPath, CallBack<Material, string> callback)
        {
            if (monsterMaterialRef.ContainsKey(materialPath))
            {
                callback?.Invoke(monsterMaterialRef[materialPath], materialPath);
            }
            else
            {
                loader.AorLoadObj(materialPath, (obj) =>
                {
                    if (this == null)
                        return;
                    Material mat = obj as Material;
                    monsterMaterialRef.Add(materialPath, mat);
                    callback?.Invoke(mat, materialPath);
                });
            }
        }
        #endregion
        /// <summary>
        /// Names, parents, places and scales a monster, then finishes according to zoom mode. In
        /// Normal mode it waits for the material, assigns it, starts GPUSpritePlay with the tile's
        /// sorting value and sets a random animation row. In UIShow mode it is hidden. The key is
        /// stored at the end in both cases, so the dictionary can hold the object before its
        /// material arrives.
        /// </summary>
        private void InitMonster(GameObject obj, int u,int v,int key,TileDataInfo info, MapMonsterConfig config)
        {
            obj.name = key.ToString();
            obj.transform.SetParent(monsterGroup);
            // Places the monster 0.2 units above the tile in the monster container's local space.
            obj.transform.localPosition = info.transform.localPosition + Vector3.up * 0.2f;
            // Config Scale is a percentage: 80 gives a uniform scale of 0.8.
            obj.transform.localScale = Vector3.one * (config.Scale / 100f);
            switch (mapView.mShowType)
            {
                case TileMapZoomType.Normal:
                    {
                        GetAndCacheMonsterMaterial(config.materialPath, (mat, materialPath) => {
                            if(config.materialPath == materialPath)
                            {
                                obj.gameObject.SetActive(true);
                                Transform root = obj.transform.Find("Root");
                                MeshRenderer meshRenderer = root.GetComponent<MeshRenderer>();
                                meshRenderer.material = mat;
                                int _sorting = TileMapData.GetSorting(u, v);
                                GPUSpritePlay _player = GameUtils.AddComponent<GPUSpritePlay>(root.gameObject);
                                _player.Init(meshRenderer.material, _sorting);
                                // Pivot values are hundredths as well: Pivot {20, -50} offsets the
                                // renderer by (0.2, -0.5). Fewer than two values puts it back at
                                // the centre.
                                if (config.Pivot.Length >= 2)
                                {
                                    meshRenderer.transform.localPosition = new Vector3(config.Pivot[0] / 100f, config.Pivot[1] / 100f , 0);
                                }
                                else
                                {
                                    meshRenderer.transform.localPosition = Vector3.zero;
                                }

                                // Random.Range(1, 5) yields 1 to 4, so rd % 2 gives row 1, 0, 1 or
                                // 0. Each of the two rows is picked half the time.
                                int rd = UnityEngine.Random.Range(1, 5);
                                int row = rd%2;
                                meshRenderer.material.SetFloat("_Row", row);
                            }
                        });
                    }
                     break;
                case TileMapZoomType.UIShow:
                    obj.gameObject.SetActive(false);
                    break;
            }

            monsterDir[key] = obj;
        }

        /// <summary>
        /// Deactivates the monster and returns it to monsterPool without reparenting it. The key is
        /// dropped even while a load is pending, which makes that load discard its result.
        /// </summary>
        public void ClearPosMonster(int key)
        {
            if (monsterDir.ContainsKey(key))
            {
                if (monsterDir[key] != null)
                {
                    monsterPool.Add(monsterDir[key]);
                    monsterDir[key].gameObject.SetActive(false);
                }
                monsterDir.Remove(key);
            }
        }

        /// <summary>
        /// 播放怪物死亡特效
        /// </summary>
        /// <param name="key"></param>
        public void PlayMonsterDead(int key)
        {
            // Plays the death sequence for a tile's monster. A death effect loads under it and is
            // destroyed after 3 seconds, while a ChangeNum component drives the _Alpha value of
            // the sprite material. When ChangeNum completes, alpha goes back to 1 and the monster
            // returns to the pool under the hidden container. The key is removed at once, so a new
            // monster can appear on the tile while the old one fades.
            if (monsterDir.ContainsKey(key))
            {
                if (monsterDir[key] != null)
                {
                    GameObject monsterObj = monsterDir[key];
                    ChangeNum _changeNum = GameUtils.AddComponent<ChangeNum>(monsterObj);
                    Transform root = monsterObj.transform.Find("Root");
                    GPUSpritePlay m_ShaderPlayer = GameUtils.AddComponent<GPUSpritePlay>(root.gameObject);
                    ResourceTool.CreatObj(DiedEffectPath, delegate (GameObject effect)
                    {
                        if (null != effect)
                        {
                            if (this == null)
                            {
                                Destroy(effect);
                                return;
                            }
                            effect.transform.localPosition = Vector3.zero;
                            Destroy(effect, 3f);
                        }
                    }, ELoadType.Default, true, monsterObj.transform);
                    _changeNum.Init(1f, 1f, 0f, 20f, (_alpha) =>
                    {
                        m_ShaderPlayer.mMeshMaterial.SetFloat("_Alpha", _alpha);
                    }, true, ()=> {
                            // Alpha is set back to 1 before the object is pooled, so a reused
                            // monster starts opaque.
                            m_ShaderPlayer.mMeshMaterial.SetFloat("_Alpha", 1f);
                            monsterObj.transform.SetParent(cachePoolGroup);
                            monsterPool.Add(monsterObj);
                            monsterObj.gameObject.SetActive(false);
                    }, 3);
                }
                monsterDir.Remove(key);
            }
        }
        /// <summary>
        /// 更新怪物颜色
        /// </summary>
        /// <param name="_color"></param>
        public void UpdateMonsterColor(Color _color)
        {
            // Copies the keys first. Null entries are skipped, and the colour goes to a
            // SpriteRenderer on the Root child when one exists.
            List<int> ListKeys = new List<int>(monsterDir.Keys);
            for (int i = 0; i < monsterDir.Count; i++)
            {
                int key = ListKeys[i];
                if (monsterDir[key] == null)
                {
                    continue;
                }
                SpriteRenderer spriteRenderer = monsterDir[key].transform.Find("Root").GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    spriteRenderer.color = _color;
                }

            }
        }

        /// <summary>
        /// White by day; at night the MapMonster night colour from DayAndNightModel.
        /// </summary>
        public void UpdateMonsterColorWithDayAndNight()
        {
            Color _tintColor = Color.white;
            if (MapModel.Instance.IsNightMap)
            {
                _tintColor = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.MapMonster);
            }
            UpdateMonsterColor(_tintColor);
        }
        #endregion

        #region MapLine
        /// <summary>
        /// Active march line renderers. A renderer whose object Unity has destroyed compares equal
        /// to null, so every loop over this list checks for null.
        /// </summary>
        private List<MapLineRender> LineList = new List<MapLineRender>();
        /// <summary>
        /// Number of line prefab loads started but not yet returned. It is added to LineList.Count
        /// when checking maxLineCount, so loads in flight use up the limit too.
        /// </summary>
        private int m_currentLineCount;

        /// <summary>
        /// Updates the existing line for an army or starts loading a new one. Finished marches,
        /// whose end time has passed, and zero-length ones, where end equals start, are ignored.
        /// For example start 100 and end 100 is skipped even if the current time is 50.
        /// </summary>
        public void UpdateMapLine(MapMarchData _data)
        {
            if (_data == null)
            {
                return;
            }

            // 处理已经结束的军团
            if (_data.mCaptainData.endTime < TimeKit.GetSecondTime()
                || _data.mCaptainData.endTime == _data.mCaptainData.startTime)
            {
                // 当前时间大于结束时间
                return;
            }
            
            MapLineRender line = null;
            //刷新已有mapLine
            for (int i = LineList.Count - 1; i >= 0; i--)
            {
                line = LineList[i];
                // Walking backwards lets dead entries be removed in place while the loop searches
                // for the matching army.
                if (line == null || line.Data.mCaptainData == null)
                {
                    LineList.RemoveAt(i);
                    continue;
                }
                // A match needs equal march data and the same IsJieJi flag, so the two flag values
                // of one army get separate lines.
                if (line.Data.Equals(_data) && line.Data.mCaptainData.IsJieJi == _data.mCaptainData.IsJieJi)
                {
                    // If the army's state changed while its function menu is open, the menu is
                    // hidden before the line takes the new data.
                    if(line.Data.mCaptainData.State != _data.mCaptainData.State && MapFuncMenuManage.Inst.IsOpenArmyFuncMenu(LineList[i].Data.mCaptainData))
                    {
                        MapFuncMenuManage.Inst.HideFuncMenu();
                    }
                    LineList[i].UpMapMarchData(_data);
                    return;
                }
            }
            //限制数量
            if(!_data.mCaptainData.IsMineArmy)
            {
                // Example: maxLineCount 30 with 27 lines and 3 loads pending gives 30, so another
                // player's army is dropped unless IsArmyEndForMe is set. The player's own armies
                // always pass.
                if (m_currentLineCount + LineList.Count >= maxLineCount && !_data.mCaptainData.IsArmyEndForMe)
                {
                    return;
                }
            }
            // Counted before the load starts and taken back first thing in the callback, whatever
            // the outcome.
            m_currentLineCount++;
            //新建mapLine
            ResourceTool.CreatObj(ArmyLinePath, delegate (GameObject cloneItem)
            {
                m_currentLineCount--;
                if (mapView == null)
                {
                    Destroy(cloneItem);
                    return;
                }

                // Another call may have created a line for the same army while this load was
                // pending, so the duplicate check runs again.
                MapLineRender mapLineRenderExist = LineList.Find(delegate(MapLineRender _lineTemp)
                {
                    if (_lineTemp == null)
                        return false;
                    return _lineTemp.Data.Equals(_data) && _lineTemp.Data.mCaptainData.IsJieJi == _data.mCaptainData.IsJieJi;
                });

                if (mapLineRenderExist != null)
                {
                    // 等待加载过程中添加过相同军团
                    Destroy(cloneItem);
                    return;
                }
                cloneItem.transform.SetParent(mapLineGroup);
                cloneItem.gameObject.layer = mapLineGroup.gameObject.layer;
                cloneItem.SetActive(true);

                MapLineRender mapLine = cloneItem.AddComponent<MapLineRender>();

                // The line receives the view, its march data and a delegate it can call to ask
                // whether the army's menu is open.
                mapLine.Init(mapView,_data, MapFuncMenuManage.Inst.IsOpenArmyFuncMenu);
                LineList.Add(mapLine);
            });
        }

        /// <summary>
        /// Destroys the first line found from the end of the list whose data equals _data, ignoring
        /// IsJieJi, and returns true; returns false when none matched. Null entries met on the way
        /// are removed.
        /// </summary>
        public bool RemoveMapLine(MapMarchData _data)
        {
            for (int i = LineList.Count - 1; i >= 0; i--)
            {
                if(LineList[i] == null)
                {
                    LineList.RemoveAt(i);
                    continue;
                }
                if (LineList[i].Data.Equals(_data))
                {
                    Destroy(LineList[i].gameObject);
                    LineList.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Destroys every line object and empties the list. Loads still in flight finish afterwards
        /// and add their lines.
        /// </summary>
        public void RemoveAllLine()
        {
            for (int i = LineList.Count - 1; i >= 0; i--)
            {
                if (LineList[i] == null)
                {
                    LineList.RemoveAt(i);
                    continue;
                }
                Destroy(LineList[i].gameObject);
                LineList.RemoveAt(i);
            }
        }

        /// <summary>
        /// Culls lines of other players' armies that are far from lookPiont. The distance from the
        /// point to the segment between start and end positions is floored: with a limit of 12, a
        /// distance of 12.9 floors to 12 and is kept, and 13.1 is removed. The player's own lines
        /// are never culled here.
        /// </summary>
        public void RemoveMapLineForLastPos(Vector2 lookPiont)
        {
            for (int i = LineList.Count - 1; i >= 0; i--)
            {
                if (LineList[i] == null)
                {
                    LineList.RemoveAt(i);
                    continue;
                }
                MapMarchData data = LineList[i].Data;
                if (!data.mCaptainData.IsMineArmy)
                {
                    double dist = MathUtils.PointToSegDist(lookPiont, data.mCaptainData.startPos, data.mCaptainData.endPos);
                    if (Mathf.FloorToInt((float)dist) > mapLineMaxDistanceOutScreen)
                    {
                        Destroy(LineList[i].gameObject);
                        LineList.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the function menu: a click on the army whose menu is already open closes it.
        /// </summary>
        public void OnClickArmy(MapArmyData _data)
        {
            if (MapFuncMenuManage.Inst.IsOpenArmyFuncMenu(_data))
            {
                MapFuncMenuManage.Inst.HideFuncMenu();
                return;
            }

            MapFuncMenuManage.Inst.ShowFuncMenu(_data);
        }
        /// <summary>
        /// 通知线更改颜色
        /// </summary>
        /// <param name="uid"></param>
        public void RefreshLinesColor(string uid)
        {
            for (int i = 0; i < LineList.Count; i++)
            {
                if (LineList[i] == null)
                {
                    continue;
                }
                if (PlayerModel.Inst.Uid == uid)
                {
                }
                else if (LineList[i].Data.mCaptainData.userUid == uid)
                {
                }

            }
        }

        /// <summary>
        /// Broadcasts UpdateMapArmyData for each live line, carrying its march data and current
        /// animation direction.
        /// </summary>
        public void RefreshAllLines()
        {
            for (int i = 0; i < LineList.Count; i++)
            {
                if (LineList[i] == null)
                {
                    continue;
                }

                MapLineData data = LineList[i].GetAnimDirection();

                Main.Inst.GlobalEvent.DispatchEvent(MapLineEventType.UpdateMapArmyData, LineList[i].Data, data);
            }
        }
        #endregion

        #region FightEffect
        /// <summary>
        /// Short-lived fight effects grouped by prefab path and then tile key. One tile can show
        /// different effects at once but never two with the same path.
        /// </summary>
        private Dictionary<string, Dictionary<int,GameObject>> FightEffectDic = new Dictionary<string, Dictionary<int, GameObject>>();   
        //战斗中
        /// <summary>
        /// 战斗中
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <param name="keepTime"></param>
        public void CreateFightEffect1(int u, int v, float keepTime = 2)
        {
            // Plays the tile fight effect at (u, v) through CreateEffect; it removes itself after
            // keepTime seconds.
            CreateEffect(TileFightEffectPath, u, v, keepTime);
        }
        /// <summary>
        /// 通用战斗特效
        /// </summary>
        /// <param name="effect"></param>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <param name="keepTime"></param>
        public void CreateEffect(string effect, int u, int v, float keepTime = 2)
        {
            // Generic timed effect. The inner dictionary for a path is created on first use, and a
            // tile already holding or loading that path returns early. The placeholder is removed
            // when the load fails, the tile leaves the area or the tile is not live, so a later
            // call can try again.
            if (!FightEffectDic.ContainsKey(effect))
            {
                FightEffectDic.Add(effect, new Dictionary<int, GameObject>());
            }
            int _key = MapUtils.UVToInt(new Vector2(u, v));
            if (FightEffectDic[effect].ContainsKey(_key))
            {
                return;
            }
            FightEffectDic[effect].Add(_key, null);
            ResourceTool.CreatObj(effect, delegate (GameObject res)
            {
                if (null == res)
                {
                    FightEffectDic[effect].Remove(_key);
                    return;
                }

                if (this == null)
                {
                    Destroy(res);
                    return;
                }

                if (mapView == null)
                {
                    Destroy(res);
                    return;
                }
                if (mapView.IsOutArea(u, v))
                {
                    FightEffectDic[effect].Remove(_key);
                    Destroy(res);
                    return;
                }
                TileDataInfo liveTile = mapView.GetLiveTile(u, v);
                if (liveTile == null)
                {
                    FightEffectDic[effect].Remove(_key);
                    Destroy(res);
                    return;
                }
                res.name = String.Format("Tile:{0}_{1}", u, v);
                res.transform.SetParent(fightGroup);
                // Player city tiles anchor on their tile# child; other tiles use the tile root.
                // The effect then sits 0.5 units lower.
                byte data = mapView.GetDataForUV(u, v, true);
                Transform tran = liveTile.transform;
                if (TileMapData.IsPlayerCity((int)data))
                {
                    tran = tran.Find("tile#");
                }
                res.transform.position = tran.position - Vector3.up * 0.5f;
                res.transform.localScale = Vector3.one;
                FightEffectDic[effect][_key] = res;
                // After keepTime seconds the effect is destroyed and its key freed, so the same
                // path can play on this tile again.
                TimerManager.AddTimer(keepTime, delegate ()
                {
                    if (res == null)
                    {
                        return;
                    }
                    Destroy(res);
                    FightEffectDic[effect].Remove(_key);
                });

            });

        }
        //城主战
        /// <summary>
        /// 城主战
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <param name="keepTime"></param>
        public void CreateFightEffect2(int u, int v, float keepTime = 2)
        {
            // Same flow as CreateEffect with the city fight prefab fixed, but always anchored on
            // the tile# child and named City:u_v.
            if (!FightEffectDic.ContainsKey(CityFightEffectPath))
            {
                FightEffectDic.Add(CityFightEffectPath, new Dictionary<int, GameObject>());
            }
            int _key = MapUtils.UVToInt(new Vector2(u, v));
            if (FightEffectDic[CityFightEffectPath].ContainsKey(_key))
            {
                return;
            }
            FightEffectDic[CityFightEffectPath].Add(_key, null);
            ResourceTool.CreatObj(CityFightEffectPath, delegate (GameObject res)
            {
                if (null == res)
                {
                    FightEffectDic[CityFightEffectPath].Remove(_key);
                    return;
                }

                if (this == null)
                {
                    Destroy(res);
                    return;
                }

                if (mapView == null)
                {
                    Destroy(res);
                    return;
                }
                if (mapView.IsOutArea(u, v))
                {
                    FightEffectDic[CityFightEffectPath].Remove(_key);
                    Destroy(res);
                    return;
                }
                TileDataInfo liveTile = mapView.GetLiveTile(u, v);
                if (liveTile == null)
                {
                    FightEffectDic[CityFightEffectPath].Remove(_key);
                    Destroy(res);
                    return;
                }
                res.name = String.Format("City:{0}_{1}", u, v);
                res.transform.SetParent(fightGroup);
                res.transform.position = liveTile.transform.Find("tile#").position - Vector3.up * 0.5f;
                res.transform.localScale = Vector3.one;
                FightEffectDic[CityFightEffectPath][_key] = res;
                TimerManager.AddTimer(keepTime, delegate ()
                {
                    if (res == null)
                    {
                        return;
                    }
                    Destroy(res);
                    FightEffectDic[CityFightEffectPath].Remove(_key);
                });

            });
        }
        /// <summary>
        /// 发现怪物
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <param name="keepTime"></param>
        /// <param name="_DesCallback"></param>
        public void CreateFightEffect_Monster(int u, int v, float keepTime = 2, CallBack _DesCallback = null)
        {
            // Same flow as CreateEffect for the monster-encounter prefab, with three differences.
            // A failed load also releases the asset path, the effect sits exactly at the anchor
            // with no downward offset, and _DesCallback runs after the timed destroy.
            if (!FightEffectDic.ContainsKey(MonsterFightEffectPath))
            {
                FightEffectDic.Add(MonsterFightEffectPath, new Dictionary<int, GameObject>());
            }
            int _key = MapUtils.UVToInt(new Vector2(u, v));
            if (FightEffectDic[MonsterFightEffectPath].ContainsKey(_key))
            {
                return;
            }
            FightEffectDic[MonsterFightEffectPath].Add(_key, null);
            ResourceTool.CreatObj(MonsterFightEffectPath, delegate (GameObject res)
            {
                if (null == res)
                {
                    ResourceTool.ReleaseObj(MonsterFightEffectPath);
                    FightEffectDic[MonsterFightEffectPath].Remove(_key);
                    return;
                }
                if (this == null)
                {
                    Destroy(res);
                    return;
                }
                if (mapView == null)
                {
                    Destroy(res);
                    return;
                }
                if (mapView.IsOutArea(u, v))
                {
                    FightEffectDic[MonsterFightEffectPath].Remove(_key);
                    Destroy(res);
                    return;
                }
                TileDataInfo liveTile = mapView.GetLiveTile(u, v);
                if (liveTile == null)
                {
                    FightEffectDic[MonsterFightEffectPath].Remove(_key);
                    Destroy(res);
                    return;
                }
                res.name = String.Format("Tile:{0}_{1}", u, v);
                res.transform.SetParent(fightGroup);

                //单位重置位置
                byte data = mapView.GetDataForUV(u, v, true);
                Transform tran = liveTile.transform;
                if (TileMapData.IsPlayerCity((int)data))
                {
                    tran = tran.Find("tile#");
                }
                res.transform.position = tran.position;
                res.transform.localScale = Vector3.one;
                FightEffectDic[MonsterFightEffectPath][_key] = res;
                TimerManager.AddTimer(keepTime, delegate ()
                {
                    if (res == null)
                    {
                        return;
                    }
                    Destroy(res);
                    FightEffectDic[MonsterFightEffectPath].Remove(_key);
                    _DesCallback?.Invoke();
                });

            });

        }
        #endregion

        #region 春夏秋冬
        /// <summary>
        /// The season overlay shown now; each ShowSeasonEffectAndPlayAudio call replaces it.
        /// </summary>
        private GameObject NowSeasonEffect;
        /// <summary>
        /// Lifetime in seconds of the season overlay, and the delay showBrid uses for CreateBrid.
        /// </summary>
        private float keepSeasonEquipTime = 10;
        private float keepTime = 10f;
        /// <summary>
        /// Season overlay prefab path from the current season config. It is read at call time, so a
        /// season change shows on the next call.
        /// </summary>
        private string GetSeasonEffectPath
        {
            get
            {
                return SeasonModel.Instance.GetCurSeasonConfig().mapEffectPath;
            }
        }

        private long GetSeasonAudioID
        {
            get
            {
                return SeasonModel.Instance.GetCurSeasonConfig().mapAudioPath;
            }
        }

        /// <summary>
        /// Shows the current season's overlay for 10 seconds; nothing happens at night. Any
        /// previous overlay is destroyed first.
        /// </summary>
        public void ShowSeasonEffectAndPlayAudio()
        {
            if (MapModel.Instance.IsNightMap)
            {
                return;
            }
            if (NowSeasonEffect != null)
            {
                Destroy(NowSeasonEffect);
            }
            ResourceTool.CreatObj(GetSeasonEffectPath, delegate (GameObject res)
            {
                if (null == res)
                {
                    return;
                }
                if (this == null)
                {
                    Destroy(res);
                    return;
                }

                if (mapView == null)
                {
                    Destroy(res);
                    return;
                }
                // Parented to the camera anchor so the overlay follows the view instead of staying
                // on a tile.
                res.transform.SetParent(mapView.viewCameraPos);
                res.transform.localPosition = Vector3.zero;
                res.transform.localScale = Vector3.one;
                NowSeasonEffect = res;
                Destroy(NowSeasonEffect, keepSeasonEquipTime);
            });
        }
            
            #endregion

        #region 城战特效
            /// <summary>
            /// Adds a ParticleHideController to the parent only when none is present. Each call
            /// then loads the FightYellowPath prefab and centres it under the parent at unit scale.
            /// </summary>
            public void CreateMapCityFightEffect(Transform partent)
        {
            if (null == partent.GetComponent<ParticleHideController>())
            {
                partent.gameObject.AddComponent<ParticleHideController>().UseActiveHandle();

            }
            ResourceTool.CreatObj(FightYellowPath, delegate (GameObject res)
            {
                if (null == res)
                {
                    return;
                }
                if (this == null)
                {
                    Destroy(res);
                    return;
                }

                if (partent == null)
                {
                    Destroy(res);
                    return;
                }
                res.transform.SetParent(partent);
                res.transform.localPosition = Vector3.zero;
                res.transform.localScale = Vector3.one;
            });
        }
        #endregion

        #region 云鹤
            /// <summary>
            /// 目前主城屏幕中心展示一次
            /// </summary>
            public void showBrid()
        {
            // Schedules CreateBrid on a timer, with the season overlay's 10-second lifetime as the
            // delay.
            TimerManager.AddTimer(keepSeasonEquipTime, CreateBrid);
        }
        /// <summary>
        /// The single bird object; ClearData forgets it without destroying it.
        /// </summary>
        private GameObject brid;
        const string BridPath = "Effect/Scenes_effect/zhuchengfeiniao_effect/zhuchengfeiniao_effect";
        private void CreateBrid()
        {
        }
        private void OnBridLoaded(GameObject res)
        {
            if (null == res)
            {
                return;
            }
            if (this == null)
            {
                Destroy(res);
                return;
            }
            if (brid != null)
            {
                Destroy(brid.gameObject);
                return;
            }

            if (mapView == null)
            {
                Destroy(res);
                return;
            }
            TileDataInfo liveTile = mapView.GetLiveTile(mapView.indexU, mapView.indexV, false);
            if (liveTile == null)
            {
                Destroy(res);
                return;
            }
            brid = res;
            brid.name = "Brid";
            ReSetBridPosition(brid);
            brid.transform.SetParent(mapView.effectGroup);

            brid.transform.localScale = Vector3.one * 0.008f;

            MapEffectMove mapeffectMove = brid.AddComponent<MapEffectMove>();
            mapeffectMove.type = MapEffectMove.effectType.Brid;
            mapeffectMove.mapView = mapView;
            mapeffectMove.movespeed = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.MapBridMoveSpeed));
            UpdateBirdColorWithDayAndNight();
        }
        /// <summary>
        /// Places the bird 8 units left of the effect camera, 0 to 4 units higher at random and 50
        /// units further along z. Example: a camera at (100, 20, -50) gives (92, 20 to 24, 0).
        /// </summary>
        public void ReSetBridPosition(GameObject _brid)
        {

            Vector3 pos = mapView.effectCamera.transform.position;
            pos.x = pos.x - 8;
            pos.y = pos.y + UnityEngine.Random.Range(0f, 4f);
            pos.z = pos.z + 50;
           _brid.transform.position = pos;
        }
        /// <summary>
        /// Recolours only materials whose _TintColor has a non-zero RGB sum, so parts tinted pure
        /// black stay black.
        /// </summary>
        private void UpdateBirdColor(Color _color)
        {
            if (brid == null)
            {
                return;
            }
            List<MeshRenderer> meshRenderers = brid.FindAllComponentsInChildrenInOrder<MeshRenderer>();
            for (int i = 0; i < meshRenderers.Count; i++)
            {
                Color defaultColor = meshRenderers[i].material.GetColor("_TintColor");
                if (defaultColor.r + defaultColor.g + defaultColor.b != 0.0000f)
                {
                    meshRenderers[i].material.SetColor("_TintColor", _color);
                }
            }
        }

        private void UpdateBirdColorWithDayAndNight()
        {
            Color _tintColor = Color.white;
            if (MapModel.Instance.IsNightMap)
            {
                _tintColor = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.BirdAndCloud);
            }
            UpdateBirdColor(_tintColor);
        }

        /// <summary>
        /// White by day and the BirdAndCloud night colour at night; only the bird is recoloured
        /// here.
        /// </summary>
        public void UpdateBirdAndCloudColorWithDayAndNight()
        {
            Color _tintColor = Color.white;
            if (MapModel.Instance.IsNightMap)
            {
                _tintColor = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.BirdAndCloud);
            }
            UpdateBirdColor(_tintColor);
        }
        #endregion

        #region 云

        /// <summary>
        /// Seconds passed to the cloud timer in ShowCloud.
        /// </summary>
        const float showCloudInterval = 10f;
        /// <summary>
        /// Clouds placed now; cloudPool holds hidden ones for reuse.
        /// </summary>
        private List<GameObject> cloudList = new List<GameObject>();
        private List<GameObject> cloudPool = new List<GameObject>();

        const string CloudPath1 = "Effect/uiEffect/Map_Cloud/Cloud1/Cloud_Prefab_1";
        const string CloudPath2 = "Effect/uiEffect/Map_Cloud/Cloud2/Cloud_Prefab_2";
        const int minCloudIndex = 1;
        const int maxCloudIndex = 2;
        /// <summary>
        /// Random range for the scale of a cloud's first child; CreateCloudPrefab multiplies it by
        /// 10.24.
        /// </summary>
        const float cloudMinScale = 1.8f;
        const float cloudMaxScale = 2f;
        const int maxCloudNum = 4;


        /// <summary>
        /// Removes any CreateCloud timer before adding one, so repeated calls do not stack timers.
        /// </summary>
        public void ShowCloud()
        {
            TimerManager.RemoveTimer(CreateCloud);
            TimerManager.AddTimer(showCloudInterval, CreateCloud, false);
        }

        /// <summary>
        /// Recycles clouds that drifted away and tops the set back up. A cloud whose current tile
        /// no longer meets the camera is hidden and pooled, then one cloud is requested for each
        /// missing index up to MaxCloudNum. With a limit of 5 and 2 clouds left, indices 3, 4 and 5
        /// are requested.
        /// </summary>
        private void CreateCloud()
        {
            if (mapView == null)
            {
                return;
            }
            for (int i = cloudList.Count - 1; i >= 0; i--)
            {
                var _effect = cloudList[i];
                if (_effect == null)
                {
                    cloudList.Remove(_effect);
                    continue;
                }
                // Turns the cloud's world position back into tile coordinates so the camera test
                // can use u and v.
                int[] uv = mapView.getLiveTileInWorldPos(_effect.transform.position);

                if (!mapView.IsCameraInter(uv[0], uv[1]))
                {
                    cloudPool.Add(_effect);
                    cloudList.Remove(_effect);
                    _effect.gameObject.SetActive(false);
                }
            }
            int maxNum = MaxCloudNum;
            if (cloudList.Count < maxNum)
            {
                for (int i = cloudList.Count + 1; i <= maxNum; i++)
                {
                    CreateCloudPrefab(i);
                }
            }
        }

        /// <summary>
        /// Hides and pools every placed cloud, empties the list and stops the cloud timer.
        /// </summary>
        public void ClearCloud()
        {
            for (int i = 0; i < cloudList.Count; i++)
            {
                var _effect = cloudList[i];
                if (_effect != null)
                {
                    cloudPool.Add(_effect);
                    _effect.gameObject.SetActive(false);
                }

            }
            cloudList.Clear();
            TimerManager.RemoveTimer(CreateCloud);
        }

        /// <summary>
        /// The cloud limit grows with zoom: MapZoom 1.3 gives (int)5.2 = 5, and 0.2 gives 0.
        /// </summary>
        public int MaxCloudNum
        {
            get
            {
                return (int)(mapView.MapZoom * 4);
            }
        }
        /// <summary>
        /// Picks one of two cloud prefabs at random, since Random.Range with int bounds 1 and 3
        /// yields 1 or 2. The tile is random between quad points 0 and 1 on x and points 0 and 2 on
        /// y, clamped to 0..1000. The scale is 10.24 × 1.8..2, that is 18.432 to 20.48. A pooled
        /// cloud is reused at once; otherwise the chosen prefab loads.
        /// </summary>
        private void CreateCloudPrefab(int _index)
        {
            int iCloudType = UnityEngine.Random.Range(minCloudIndex, maxCloudIndex + 1);
            string _cloudPath = String.Empty;
            switch (iCloudType)
            {
                case 1:
                    _cloudPath = CloudPath1;
                    break;
                case 2:
                    _cloudPath = CloudPath2;
                    break;
            }
            int _iX = (int)UnityEngine.Random.RandomRange(mapView.quadPointArray[0].x, mapView.quadPointArray[1].x);
            int _x = Mathf.Clamp(_iX, 0, 1000);
            int _iY = (int)UnityEngine.Random.RandomRange(mapView.quadPointArray[0].y, mapView.quadPointArray[2].y);
            int _y = Mathf.Clamp(_iY, 0, 1000);
            float _scale = 10.24f * UnityEngine.Random.Range(cloudMinScale, cloudMaxScale);
            if (cloudPool.Count > 0)
            {

                TileDataInfo liveTile = mapView.GetLiveTile(_x, _y, false);
                if (liveTile == null)
                {
                    return;
                }
                // Reuses the most recently pooled cloud. Its first child carries the visual, so
                // only that child's scale changes.
                GameObject _cloud = cloudPool[cloudPool.Count - 1];
                cloudPool.Remove(_cloud);
                _cloud.transform.position = liveTile.transform.position;
                Transform effect = _cloud.transform.GetChild(0);
                effect.localScale = new Vector3(_scale, _scale, _scale);
                _cloud.gameObject.SetActive(true);
                cloudList.Add(_cloud);
            }
            else
            {
                ResourceTool.CreatObj(_cloudPath, delegate (GameObject res)
                {
                    if (null == res)
                    {
                        return;
                    }
                    if (this == null)
                    {
                        Destroy(res);
                        return;
                    }
                    // If enough clouds were added during the load that the list already passes
                    // this index, the result is surplus and is destroyed. Example: _index 3 with 5
                    // clouds listed gives 4 > 3, so it is dropped.
                    if (cloudList.Count - 1 > _index)
                    {
                        Destroy(res);
                        return;
                    }

                    if (mapView == null)
                    {
                        Destroy(res);
                        return;
                    }
                    TileDataInfo liveTile = mapView.GetLiveTile(_x, _y, false);
                    if (liveTile == null)
                    {
                        Destroy(res);
                        return;
                    }
                    res.transform.position = liveTile.transform.position;
                    Transform effect = res.transform.GetChild(0);
                    effect.localScale = new Vector3(_scale, _scale, _scale);
                    cloudList.Add(res);
                    res.name = "Cloud"+_index.ToString();
                    res.transform.localScale = Vector3.one;
                    // A new cloud gets a MapEffectMove of type Cloud with the speed from the
                    // MapCloudMoveSpeed global; a pooled cloud keeps the component it already has.
                    MapEffectMove mapeffectMove = res.gameObject.AddComponent<MapEffectMove>();
                    mapeffectMove.type = MapEffectMove.effectType.Cloud;
                    mapeffectMove.mapView = mapView;
                    mapeffectMove.movespeed = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.MapCloudMoveSpeed));

                },ELoadType.Default, true, mapCloudGroup);
            }
        }


        #endregion

        #region CloudAndShadow
        /// <summary>
        /// Set by InitEffectGroupPiont. Most methods read it, and load callbacks check it for null
        /// before placing anything.
        /// </summary>
        private MapTileView mapView;

        /// <summary>
        /// Shadow lists mirror the cloud lists: placed shadows and a pool of hidden ones.
        /// </summary>
        private List<GameObject> cloudShadowList = new List<GameObject>();
        private List<GameObject> shadowPool = new List<GameObject>();

        const string ShadowPath1 = "Effect/uiEffect/Map_Cloud/Shadow1/Shadow_Prefab_1";
        const string ShadowPath2 = "Effect/uiEffect/Map_Cloud/Shadow2/Shadow_Prefab_2";
        const int minShadowIndex = 1;
        const int maxShadowIndex = 2;
        const float shadowMinScale = 1.8f;
        const float shadowMaxScale = 2f;
        const int maxShadowNum = 4;

        public void ShowShadow()
        {
        }

        /// <summary>
        /// Hides and pools every placed shadow and empties the list. Unlike ClearCloud, it removes
        /// no timer.
        /// </summary>
        public void ClearShadow()
        {
            for (int i = 0; i < cloudShadowList.Count; i++)
            {
                var _effect = cloudShadowList[i];
                if (_effect != null)
                {
                    shadowPool.Add(_effect);
                    _effect.gameObject.SetActive(false);
                }

            }
            cloudShadowList.Clear();
        }

        /// <summary>
        /// Shadows are added only by day; at night the call does nothing.
        /// </summary>
        private void RamdonShowShadow()
        {
            if (MapModel.Instance.IsNightMap)
            {
                return;
            }
            CreateShadow();
        }

        /// <summary>
        /// Same recycle-and-top-up pass as CreateCloud, applied to shadows and capped by
        /// MaxShadowNum.
        /// </summary>
        private void CreateShadow()
        {
            if (mapView == null)
            {
                return;
            }
            for (int i = cloudShadowList.Count - 1; i >= 0; i--)
            {
                var _effect = cloudShadowList[i];
                if (_effect == null)
                {
                    cloudShadowList.Remove(_effect);
                    continue;
                }
                int[] uv = mapView.getLiveTileInWorldPos(_effect.transform.position);

                if (!mapView.IsCameraInter(uv[0], uv[1]))
                {
                    shadowPool.Add(_effect);
                    cloudShadowList.Remove(_effect);
                    _effect.gameObject.SetActive(false);
                }
            }
            int maxNum = MaxShadowNum;
            if (cloudShadowList.Count < maxNum)
            {
                for (int i = cloudShadowList.Count + 1; i <= maxNum; i++)
                {
                    CreateShadowPrefab(i);
                }
            }
        }

        /// <summary>
        /// Uses the same zoom-based formula as MaxCloudNum, so clouds and shadows share one limit.
        /// </summary>
        public int MaxShadowNum
        {
            get
            {
                return (int)(mapView.MapZoom * 4);
            }
        }
        /// <summary>
        /// Mirror of CreateCloudPrefab for the two shadow prefabs. Loaded shadows are named ShadowN
        /// and move as Cloud-type effects under the cloud container.
        /// </summary>
        private void CreateShadowPrefab(int _index)
        {
            int iCloudType = UnityEngine.Random.Range(minShadowIndex, maxShadowIndex + 1);
            string _cloudPath = String.Empty;
            switch (iCloudType)
            {
                case 1:
                    _cloudPath = ShadowPath1;
                    break;
                case 2:
                    _cloudPath = ShadowPath2;
                    break;
            }
            int _iX = (int)UnityEngine.Random.RandomRange(mapView.quadPointArray[0].x, mapView.quadPointArray[1].x);
            int _x = Mathf.Clamp(_iX, 0, 1000);
            int _iY = (int)UnityEngine.Random.RandomRange(mapView.quadPointArray[0].y, mapView.quadPointArray[2].y);
            int _y = Mathf.Clamp(_iY, 0, 1000);
            float _scale = 10.24f * UnityEngine.Random.Range(shadowMinScale, shadowMaxScale);
            if (shadowPool.Count > 0)
            {

                TileDataInfo liveTile = mapView.GetLiveTile(_x, _y, false);
                if (liveTile == null)
                {
                    return;
                }
                GameObject _cloud = shadowPool[shadowPool.Count - 1];
                shadowPool.Remove(_cloud);
                _cloud.transform.position = liveTile.transform.position;
                Transform effect = _cloud.transform.GetChild(0);
                effect.localScale = new Vector3(_scale, _scale, _scale);
                _cloud.gameObject.SetActive(true);
                cloudShadowList.Add(_cloud);
            }
            else
            {
                ResourceTool.CreatObj(_cloudPath, delegate (GameObject res)
                {
                    if (null == res)
                    {
                        return;
                    }
                    if (this == null)
                    {
                        Destroy(res);
                        return;
                    }

                    if (cloudShadowList.Count - 1 > _index)
                    {
                        Destroy(res);
                        return;
                    }

                    if (mapView == null)
                    {
                        Destroy(res);
                        return;
                    }
                    TileDataInfo liveTile = mapView.GetLiveTile(_x, _y, false);
                    if (liveTile == null)
                    {
                        Destroy(res);
                        return;
                    }
                    res.transform.position = liveTile.transform.position;
                    Transform effect = res.transform.GetChild(0);
                    effect.localScale = new Vector3(_scale, _scale, _scale);
                    cloudShadowList.Add(res);
                    res.name = "Shadow"+_index.ToString();
                    res.transform.localScale = Vector3.one;
                    MapEffectMove mapeffectMove = res.gameObject.AddComponent<MapEffectMove>();
                    mapeffectMove.type = MapEffectMove.effectType.Cloud;
                    mapeffectMove.mapView = mapView;
                    mapeffectMove.movespeed = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.MapCloudMoveSpeed));

                }, ELoadType.Default, true, mapCloudGroup);
            }


        }

        #endregion

        #region 采集旗子
        /// <summary>
        /// Chooses the collect-flag sprite by the owning army: ArmyFlag_4 for the player's own
        /// army, ArmyFlag_2 for a friend, ArmyFlag_1 otherwise. The own-army test is checked first,
        /// so it wins when both flags are set.
        /// </summary>
        public string GetResCollectFlagName(MapTileResourceData _data)
        {
            if (_data.armyData.IsMineArmy)
            {
                return "ArmyFlag_4";
            }
            if (_data.armyData.IsFriendArmy)
            {
                return "ArmyFlag_2";
            }
            return "ArmyFlag_1";
        }

        /// <summary>
        /// Tile background colour by owner, in the same order: green for the player's own army,
        /// blue for a friend, red for anyone else.
        /// </summary>
        public string GetResTileBgName(MapTileResourceData _data)
        {
            if (_data.armyData.IsMineArmy)
            {
                return "MapView_TileBg_Green";
            }
            if (_data.armyData.IsFriendArmy)
            {
                return "MapView_TileBg_Blue";
            }
            return "MapView_TileBg_Red";
        }
        #endregion
        #region  怪物角标
        /// <summary>
        /// 怪物角标
        /// </summary>
        private Dictionary<int, GameObject> monsterMarkDir = new Dictionary<int, GameObject>();
        /// <summary>
        /// 创建怪物头像特效
        /// </summary>
        public void CreateMonsterMark(MapTileData _data, Transform parents)
        {
            // One monster mark per tile key, loaded once. The object goes under the caller's
            // parents transform, not a manager container, at local offset (-15, -40, 0) and scale
            // 100, and gets a ParticleHideController.
            int key = MapUtils.UVToInt(_data.u, _data.v);
            if (!monsterMarkDir.ContainsKey(key))
            {
                monsterMarkDir.Add(key, null);                             //首次创建
                ResourceTool.CreatObj(MapMonsterMarkPath, delegate (GameObject res)
                {
                    if (null == res)
                    {
                        return;
                    }

                    if (this == null)
                    {
                        Destroy(res);
                        return;
                    }

                    if (mapView == null)
                    {
                        Destroy(res);
                        return;
                    }
                    if (mapView.IsOutArea(_data.u, _data.v))
                    {
                        monsterMarkDir.Remove(key);
                        Destroy(res);
                        return;
                    }
                    TileDataInfo liveTile = mapView.GetLiveTile(_data.u, _data.v);
                    if (liveTile == null)
                    {
                        monsterMarkDir.Remove(key);
                        Destroy(res);
                        return;
                    }
                    if (!monsterMarkDir.ContainsKey(key))
                    {
                        // 等待加载过程中被删除
                        Destroy(res);
                        return;
                    }
                    res.transform.SetParent(parents);
                    res.transform.localPosition = new Vector3(-15, -40, 0);
                    //自动关闭特效
                    res.AddComponent<ParticleHideController>().UseActiveHandle();
                    res.transform.localScale = Vector3.one * 100;
                    monsterMarkDir[key] = res;
                }, ELoadType.Default, true, null);
            }
        }
        /// <summary>
        /// Destroys the mark, since marks are not pooled. A pending load sees the missing key and
        /// discards its result.
        /// </summary>
        public void ClearMonsterMark(int poskey)
        {
            if (monsterMarkDir.ContainsKey(poskey))
            {
                if (monsterMarkDir[poskey] != null)
                {
                    Destroy(monsterMarkDir[poskey]);
                }
                monsterMarkDir.Remove(poskey);
            }
        }
        /// <summary>
        /// Copies the keys first because ClearMonsterMark removes entries.
        /// </summary>
        public void ClearAllMonsterMark()
        {
            List<int> ListKeys = new List<int>(monsterMarkDir.Keys);
            for (int i = 0; i < ListKeys.Count; i++)
            {
                var key = ListKeys[i];
                ClearMonsterMark(key);
            }
        }
        #endregion
        #region 联盟建筑,联盟军备攻打
        /// <summary>
        /// 地图建筑激活区域
        /// </summary>
        private Dictionary<int, Dictionary<int, List<SpriteRenderer>>> mapBuildingAreaDic = new Dictionary<int, Dictionary<int, List<SpriteRenderer>>>();
        /// <summary>
        /// Pool of territory sprites parked under the cache container; CreateMapBuildingArea reuses
        /// index 0.
        /// </summary>
        private List<SpriteRenderer> mapBuildingAreaList = new List<SpriteRenderer>();
        /// <summary>
        /// One container per building position, its GetPosInt. It groups all territory sprites of
        /// that building, so EnterSocArmamentAtk can show one building's territory on its own.
        /// </summary>
        private Dictionary<int, GameObject> mapBuildingAreaParent = new Dictionary<int, GameObject>();
        /// <summary>
        /// Atlas sprites by name and the material paired with each; every entry gets the same
        /// material loaded from MapBuildingAreaMatPath.
        /// </summary>
        private Dictionary<string, UnityEngine.Sprite> mapBuildingAreaSprite = new Dictionary<string, UnityEngine.Sprite>();
        private Dictionary<string, UnityEngine.Material> mapBuildingAreaMat = new Dictionary<string, UnityEngine.Material>();
        private string mapBuildingAreaSpriteAssetName;

        /// <summary>
        /// Attack-point sprites by tile key, shown during an alliance armament attack. They are
        /// destroyed on clear, not pooled.
        /// </summary>
        Dictionary<int, SpriteRenderer> SocArmamentAtkPointDic = new Dictionary<int, SpriteRenderer>();
        /// <summary>
        /// Draws the territory of a building. For each tile in its current area map, a Middle
        /// sprite is added first and, when the tile's type is not Middle, a second sprite of that
        /// type as well. The colour prefix depends on whether the building belongs to the player's
        /// alliance.
        /// </summary>
        public void CreateMapBuildingArea(MapTileBuildingData _data)
        {
            if (mapView == null)
            {
                return;
            }
            Dictionary<int, MapBuildingTileAreaType> areaTypes = _data.GetCurrareaTypeDic;
            List<int> keys = new List<int>(areaTypes.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                int key = keys[i];
                if (areaTypes[key] != MapBuildingTileAreaType.Middle)
                {
                    CreateMapBuildingArea(_data.GetPosInt, key, MapBuildingTileAreaType.Middle, _data.IsMySociatyData);
                }
                CreateMapBuildingArea(_data.GetPosInt, key, areaTypes[key], _data.IsMySociatyData);
            }
        }

        /// <summary>
        /// Adds one territory sprite for tile key under the container of the building at
        /// parentPoint. The sprite name is Green_ or Red_ followed by the area type name, and a
        /// tile that is not live is skipped. The nested dictionary is keyed by tile and then by
        /// building, so a tile shared by two buildings keeps a separate sprite list for each.
        /// </summary>
        public void CreateMapBuildingArea(int parentPoint, int key, MapBuildingTileAreaType areaType, bool IsMine)
        {
            if (mapView == null)
            {
                return;
            }
            Vector2 pos = MapUtils.IntToUV(key);
            int u = (int)pos.x;
            int v = (int)pos.y;
            string prefix = IsMine ? "Green_" : "Red_";
            string _typeName = prefix + areaType.ToString();
            TileDataInfo liveTile = mapView.GetLiveTile(u, v, true);
            if (liveTile == null)
            {
                return;
            }

            if (!mapBuildingAreaDic.ContainsKey(key))
            {
                mapBuildingAreaDic[key] = new Dictionary<int, List<SpriteRenderer>>();
            }
            if (!mapBuildingAreaDic[key].ContainsKey(parentPoint))
            {
                mapBuildingAreaDic[key][parentPoint] = new List<SpriteRenderer>();
            }
            if (mapBuildingAreaList.Count > 0)
            {
                SpriteRenderer sprite = mapBuildingAreaList[0];
                sprite.name = key.ToString();
                if(!mapBuildingAreaParent.ContainsKey(parentPoint))
                {
                    GameObject _part = new GameObject(parentPoint.ToString());
                    _part.transform.SetParent(buildingAreaGroup);
                    _part.layer = buildingAreaGroup.gameObject.layer;
                    _part.transform.localPosition = Vector2.zero;
                    mapBuildingAreaParent[parentPoint] = _part;
                }
                sprite.transform.SetParent(mapBuildingAreaParent[parentPoint].transform);
                sprite.gameObject.layer = buildingAreaGroup.gameObject.layer;
                // Isometric placement: x = (20 + u + v) × tileWidth / 2 and y = (u − v) ×
                // tileHeight / 2. With tileSize (2, 1), u = 3 and v = 5 give x = 28 and y = −1.
                sprite.transform.localPosition = new Vector3((10 + u) * (mapView.tileSize.x/2) + (10 + v) * (mapView.tileSize.x / 2), 
                    -((10 + v) * (mapView.tileSize.y /2)) + (10 + u) * (mapView.tileSize.y/2));
                // Base sorting order 1000; own-alliance territory uses 1100 so it draws over other
                // territory.
                sprite.sortingOrder = 1000;
                if(IsMine)
                {
                    sprite.sortingOrder += 100;
                }

                // Sprite and material arrive through a callback after the atlas and material
                // loads; until then the renderer shows nothing.
                GetBuildingAreaSprite(_typeName, (_s, _m) =>
                {
                    sprite.sprite = _s;
                    sprite.material = _m;
                });
                mapBuildingAreaDic[key][parentPoint].Add(sprite);
                mapBuildingAreaList.RemoveAt(0);
            }
            else
            {
                if (!mapBuildingAreaParent.ContainsKey(parentPoint))
                {
                    GameObject _part = new GameObject(parentPoint.ToString());
                    _part.transform.SetParent(buildingAreaGroup);
                    _part.layer = buildingAreaGroup.gameObject.layer;
                    _part.transform.localPosition = Vector2.zero;
                    mapBuildingAreaParent[parentPoint] = _part;
                }
                // With an empty pool, a new GameObject with a SpriteRenderer is created at the
                // same isometric position.
                GameObject obj = new GameObject(key.ToString());
                obj.transform.SetParent(mapBuildingAreaParent[parentPoint].transform);
                obj.layer = buildingAreaGroup.gameObject.layer;
                obj.transform.localPosition = new Vector3((10 + u) * (mapView.tileSize.x / 2) + (10 + v) * (mapView.tileSize.x / 2),
                    -((10 + v) * (mapView.tileSize.y / 2)) + (10 + u) * (mapView.tileSize.y / 2));
                SpriteRenderer _sprite = obj.AddComponent<SpriteRenderer>();
                _sprite.sortingOrder = 1000;
                if (IsMine)
                {
                    _sprite.sortingOrder += 100;
                }
                GetBuildingAreaSprite(_typeName, (_s, _m) =>
                {
                    _sprite.sprite = _s;
                    _sprite.material = _m;
                });
                mapBuildingAreaDic[key][parentPoint].Add(_sprite);
            }
        }
        /// <summary>
        /// Pools the building's territory sprites on each tile of its area, then destroys the
        /// building's container and forgets it.
        /// </summary>
        public void ClearMapBuildingAreaWithTileData(MapTileBuildingData _data)
        {
            if (_data == null)
            {
                return;
            }
            Dictionary<int, MapBuildingTileAreaType> areaTypes = _data.GetCurrareaTypeDic;
            List<int> keys = new List<int>(areaTypes.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                int key = keys[i];
                ClearBuildingArea(key, _data.GetPosInt);
            }
            if (mapBuildingAreaParent.ContainsKey(_data.GetPosInt))
            {
                Destroy(mapBuildingAreaParent[_data.GetPosInt].gameObject);
                mapBuildingAreaParent.Remove(_data.GetPosInt);
            }

        }


        /// <summary>
        /// Pools the sprites one building placed on one tile. The building's container is destroyed
        /// once it has no children left, and the building's entry under the tile is removed either
        /// way.
        /// </summary>
        public void ClearBuildingArea(int key, int buildingPoint)
        {
            if (mapBuildingAreaDic.ContainsKey(key))
            {
                var areaDic = mapBuildingAreaDic[key];
                if (areaDic != null && areaDic.ContainsKey(buildingPoint))
                {
                    for (int i = 0; i < areaDic[buildingPoint].Count; i++)
                    {
                        if (areaDic[buildingPoint][i]!=null)
                        {
                            areaDic[buildingPoint][i].transform.SetParent(cachePoolGroup);
                            mapBuildingAreaList.Add(areaDic[buildingPoint][i]);
                        }
                    }
                    if (mapBuildingAreaParent.ContainsKey(buildingPoint) && mapBuildingAreaParent[buildingPoint].transform.childCount == 0)
                    {
                        Destroy(mapBuildingAreaParent[buildingPoint].gameObject);
                        mapBuildingAreaParent.Remove(buildingPoint);
                    }
                }
                mapBuildingAreaDic[key].Remove(buildingPoint);
            }

        }
        /// <summary>
        /// Pools every building's sprites on the tile, destroys containers left empty and drops the
        /// tile key.
        /// </summary>
        public void ClearBuildingArea(int key)
        {
            if (mapBuildingAreaDic.ContainsKey(key))
            {
                var areaDic = mapBuildingAreaDic[key];
                if (areaDic != null)
                {
                    List<int> keys = new List<int>(areaDic.Keys);
                    for (int i = 0; i < keys.Count; i++)
                    {
                        int buildingPoint = keys[i];
                        for (int j = 0; j < areaDic[buildingPoint].Count; j++)
                        {
                            areaDic[buildingPoint][j].transform.SetParent(cachePoolGroup);
                            mapBuildingAreaList.Add(areaDic[buildingPoint][j]);
                        }
                        if (mapBuildingAreaParent.ContainsKey(buildingPoint) && mapBuildingAreaParent[buildingPoint].transform.childCount == 0)
                        {
                            Destroy(mapBuildingAreaParent[buildingPoint].gameObject);
                            mapBuildingAreaParent.Remove(buildingPoint);
                        }

                    }
                }
                mapBuildingAreaDic.Remove(key);
            }
        }
        /// <summary>
        /// Pools all territory sprites, then destroys every building container, including any that
        /// still have children.
        /// </summary>
        public void ClearAllBuildingArea()
        {
            List<int> keys = new List<int>(mapBuildingAreaDic.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                ClearBuildingArea(keys[i]);
            }
            //清理地块
            keys = new List<int>(mapBuildingAreaParent.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                Destroy(mapBuildingAreaParent[keys[i]].gameObject);
            }
            mapBuildingAreaParent.Clear();
        }

        /// <summary>
        /// Each request loads the sprite atlas and the area material, fills both name maps with
        /// every sprite in the atlas, and calls back with the requested sprite and material. A
        /// missing name logs a warning and the callback is never called.
        /// </summary>
        public void GetBuildingAreaSprite(string _name, CallBack<UnityEngine.Sprite, UnityEngine.Material> _callback)
        {
            ResourceTool.LoadAll<UnityEngine.Sprite>(MapBuildingAreaSpritePath, (name, sp) =>
            {
                mapBuildingAreaSpriteAssetName = name;
                loader.AorLoadObj(MapBuildingAreaMatPath, Asset =>
                {
                    for (int i = 0; i < sp.Length; i++)
                    {
                        mapBuildingAreaSprite[sp[i].name] = sp[i];
                        mapBuildingAreaMat[sp[i].name] = Asset as UnityEngine.Material;
                    }
                    if (!mapBuildingAreaSprite.ContainsKey(_name))
                    {
                        Log.Warning(MapBuildingAreaSpritePath + "无法找到贴图" + _name);
                        return;
                    }
                    _callback(mapBuildingAreaSprite[_name], mapBuildingAreaMat[_name]);
                }, ELoadType.Default);
            });
        }

        #region 建筑攻打
        /// <summary>
        /// Enters attack view for a building. Attack-point tiles are created, the special tile
        /// areas are hidden, and only the target building's territory container stays active.
        /// </summary>
        public void EnterSocArmamentAtk(MapTileBuildingData _data)
        {
            CreateSocArmamentAtkArea(_data);
            mapTileAreaGroup.gameObject.SetActive(false);
            List<int> keys = new List<int>(mapBuildingAreaParent.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                mapBuildingAreaParent[keys[i]] .SetActive(_data.GetPosInt == keys[i]);
            }
        }

        /// <summary>
        /// Leaves attack view. Tile areas and every territory container are shown again, then the
        /// building's own territory and all attack points are removed.
        /// </summary>
        public void QuiteSocArmamentAtk(MapTileBuildingData _data)
        {
            mapTileAreaGroup.gameObject.SetActive(true);
            List<int> keys = new List<int>(mapBuildingAreaParent.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                mapBuildingAreaParent[keys[i]].SetActive(true);
            }
            ClearMapBuildingAreaWithTileData(_data);
            ClearAllArmamentAtkPoint();
        }

        public void CreateSocArmamentAtkArea(MapTileBuildingData _data)
        {
            List<int> areaList = _data.GetCurrAreaPointList;
            for (int i = 0; i < areaList.Count; i++)
            {
                Vector2 uv = MapUtils.IntToUV(areaList[i]);
                CreateSocArmamentAtkPoint(_data, (int)uv.x, (int)uv.y);
            }
        }

        /// <summary>
        /// Adds an attack-point tile at (u, v) only when that tile holds a player city. With
        /// needCheckInArea set, the tile must also be in the building's current area. Friends get a
        /// green tile and everyone else a red one.
        /// </summary>
        public void CreateSocArmamentAtkPoint(MapTileBuildingData _data, int u, int v, bool needCheckInArea = false)
        {
            int key = MapUtils.UVToInt(u, v);

            if (needCheckInArea)
            {
                List<int> areaList = _data.GetCurrAreaPointList;
                List<int> result = areaList.FindAll(delegate (int _value)
                {
                    return _value == key;
                });
                if (result.Count == 0)
                {
                    return;
                }
            }
            TileMapData45R m_tdata = MapModel.Instance.FindTileMapData(u, v);
            if (!TileMapData.IsPlayerCity(m_tdata.spriteId))
            {
                return;
            }
            MapTileData tdata = MapModel.Instance.GetMapTileData(m_tdata.GetPosInt);
            // Friendship is read only from role tile data; any other tile data counts as not
            // friendly.
            bool _isfriend = tdata is MapTileRoleData && (tdata as MapTileRoleData).OtherplayerInfo.IsFriend;
            TileDataInfo liveTile = mapView.GetLiveTile(_data.u, _data.v);
            if (liveTile == null)
            {
                return;
            }
            GameObject obj = new GameObject(key.ToString());
            obj.transform.SetParent(socBuildingAreaGroup);
            obj.layer = socBuildingAreaGroup.gameObject.layer;
            obj.transform.localPosition = new Vector3((10 + u) * (mapView.tileSize.x / 2) + (10 + v) * (mapView.tileSize.x / 2),
                -((10 + v) * (mapView.tileSize.y / 2)) + (10 + u) * (mapView.tileSize.y / 2));
            SpriteRenderer _sprite = obj.AddComponent<SpriteRenderer>();
            _sprite.sortingOrder = 1000;
            GetBuildingAreaSprite(_isfriend ? "MapView_TileBg_Green" : "MapView_TileBg_Red", (_s, _m) =>
            {
                _sprite.sprite = _s;
                _sprite.material = _m;
            });
            SocArmamentAtkPointDic[key] = _sprite;

        }
        /// <summary>
        /// Destroys every child of the attack-point container at once and clears the map.
        /// </summary>
        public void ClearAllArmamentAtkPoint()
        {
            UIUtils.ClearChildren(socBuildingAreaGroup);
            SocArmamentAtkPointDic.Clear();
        }

        /// <summary>
        /// Destroys the attack-point object for the key if one exists; Remove on a missing key does
        /// nothing.
        /// </summary>
        public void ClearArmamentAtkPoint(int key)
        {
            if (SocArmamentAtkPointDic.ContainsKey(key))
            {
                Destroy(SocArmamentAtkPointDic[key].gameObject);
            }
            SocArmamentAtkPointDic.Remove(key);
        }
        #endregion




        #endregion
        #region UI 建筑的箭塔特效
        /// <summary>
        /// Drives the arrow-tower volleys on town buildings and reschedules itself every 1.2
        /// seconds, so one call starts a repeating loop. Only towers with level above 0 in the Idle
        /// state are checked. A tower still in cooldown has its volley effect pooled; otherwise it
        /// fires when a marching army's current tile lies in its area.
        /// </summary>
        public void RefreshTownTowerEffect()
        {
            if (mapView == null)
            {
                return;
            }

            List<MapTileData> tileDatas = MapModel.Instance.GetAllTileDataMap();
            // Candidate armies: lines marching to a city, or attack-marching to a town building.
            List<MapLineRender> lineList = LineList.FindAll(delegate (MapLineRender _rander)
            {
                if(_rander == null)
                {
                    return false;
                }
                return (_rander.Data.mCaptainData.ServerState == FormationServerState.March && _rander.Data.mCaptainData.endPosype == MapInfoType.mapcity) ||
                       (_rander.Data.mCaptainData.ServerState == FormationServerState.MapBuilding_Atk_March && _rander.Data.mCaptainData.endPosype == MapInfoType.TownBuilding);

            });



            for (int i = 0; i < tileDatas.Count; i++)
            {
                if (tileDatas[i] is MapTileTownBuildingData)
                {

                    MapTileTownBuildingData townBuildings = (tileDatas[i] as MapTileTownBuildingData);
                    if (townBuildings != null)
                    {
                        if (townBuildings.BuildingEffectType != MapBuildingEffectType.Tower || townBuildings.Lv == 0 || townBuildings.BuildingServceState != MapBuildingState.Idle)
                        {
                            continue;
                        }
                        int currentTime = TimeKit.GetSecondTime();
                        float attackTime =townBuildings.Config.GetBowTowerAttackSpeed(townBuildings.Lv, townBuildings.TownTileDataType);
                        // Cooldown example: attack time 3 seconds, last volley at 100 and now 102
                        // give 103 > 102, so the tower waits and its effect is pooled. At 103 it
                        // may fire again.
                        if (attackTime + townBuildings.lastEffectUseTime > currentTime)
                        {
                            ClearTownTowerEffect(townBuildings.GetPosInt);
                            continue;
                        }
                        List<int> areaList = townBuildings.GetCurrAreaPointList;
                        int lineIndex = 0;
                        // An army triggers the tower only while its current tile lies inside the
                        // tower's area, whatever its target. The first such army fires and ends
                        // the scan. If lineIndex reaches the end of the list, no army qualified and the
                        // effect goes back to the pool.
                        for (; lineIndex < lineList.Count; lineIndex++)
                        {
                            MapLineRender _lineRender = lineList[lineIndex];
                            int nowArmyPosInt = _lineRender.GetNowArmyPos();
                            if (_lineRender.Data.mCaptainData.endPosype == MapInfoType.mapcity)
                            {
                                if (_lineRender.Data.mCaptainData.endPosInfo == townBuildings.ParenTileTownData.InfoSid)
                                {
                                    if (!areaList.Exists(delegate (int _value)
                                    {
                                        return _value == nowArmyPosInt;
                                    }))
                                    {
                                        continue;
                                    }
                                    townBuildings.lastEffectUseTime = currentTime;
                                    CreateBowTowerAttackEffect(townBuildings);
                                    break;
                                }
                                else
                                {
                                    if (areaList.Exists(delegate (int _value)
                                    {
                                        return _value == nowArmyPosInt;
                                    }))
                                    {
                                        townBuildings.lastEffectUseTime = currentTime;
                                        CreateBowTowerAttackEffect(townBuildings);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                if (areaList.Exists(delegate (int _value)
                                {
                                    return _value == nowArmyPosInt;
                                }))
                                {
                                    townBuildings.lastEffectUseTime = currentTime;
                                    CreateBowTowerAttackEffect(townBuildings);
                                    break;
                                }
                            }

                        }
                        if (lineIndex == lineList.Count)
                        {
                            ClearTownTowerEffect(townBuildings.GetPosInt);
                        }

                    }
                }

            }
            TimerManager.AddTimer(1.2f, RefreshTownTowerEffect);

        }

        // 射箭效果
        private Dictionary<int, GameObject> townTowerEffectDir = new Dictionary<int, GameObject>();
        /// <summary>
        /// Pooled volley effects parked under the cache container; CreateBowTowerAttackEffect
        /// reuses index 0.
        /// </summary>
        private List<GameObject> townTowerEffectList = new List<GameObject>(); //预存地图特效池
        /// <summary>
        /// Shows a volley on the tower tile. The prefab follows the tower's Area attribute at its
        /// level: 1, 2 and 3 pick the three attack prefabs, and any other value keeps the first. If
        /// the key already has an object, it is deactivated and reactivated to play it again.
        /// </summary>
        public void CreateBowTowerAttackEffect(MapTileTownBuildingData _data)
        {
            int key = MapUtils.UVToInt(_data.u, _data.v);
            string filePath = MapTowerAtttackEffectPath0;
            switch (_data.GetAttrValue(_data.Lv, MapBuildingAttributeType.Area))
            {
                case 1:
                    filePath = MapTowerAtttackEffectPath0;
                    break;
                case 2:
                    filePath = MapTowerAtttackEffectPath1;
                    break;
                case 3:
                    filePath = MapTowerAtttackEffectPath2;
                    break;
            }
            if (!townTowerEffectDir.ContainsKey(key))
            {
                townTowerEffectDir.Add(key, null);
                if (townTowerEffectList.Count > 0)		   //判断预存池是否有可用的特效
                {
                    TileDataInfo liveTile = mapView.GetLiveTile(_data.u, _data.v, true);
                    if (liveTile == null)
                    {
                        return;
                    }
                    // A pooled volley is reused as it is, whatever prefab the area value picked.
                    GameObject item = townTowerEffectList[0];
                    item.name = key.ToString();
                    item.transform.SetParent(townTowerEffectGroup);
                    item.gameObject.layer = townTowerEffectGroup.gameObject.layer;
                    item.transform.position = liveTile.transform.Find("tile#").position + Vector3.back * 10f;
                    townTowerEffectDir[key] = item.gameObject;
                    townTowerEffectList.RemoveAt(0);
                    return;
                }
                ResourceTool.CreatObj(filePath, delegate (GameObject res)
                {
                    if (null == res)
                    {
                        return;
                    }

                    if (this == null || mapView == null)
                    {
                        Destroy(res);
                        return;
                    }
                    if (mapView.IsOutArea(_data.u, _data.v))
                    {
                        townTowerEffectDir.Remove(key);
                        Destroy(res);
                        return;
                    }
                    TileDataInfo liveTile = mapView.GetLiveTile(_data.u, _data.v);
                    if (liveTile == null)
                    {
                        townTowerEffectDir.Remove(key);
                        Destroy(res);
                        return;
                    }
                    if (!townTowerEffectDir.ContainsKey(key))
                    {
                        // 等待加载过程中被删除
                        Destroy(res);
                        return;
                    }
                    if (townTowerEffectDir[key] != null)
                    {
                        Destroy(townTowerEffectDir[key]);
                    }
                    res.name = key.ToString();
                    res.transform.SetParent(townTowerEffectGroup);
                    res.layer = townTowerEffectGroup.gameObject.layer;
                    res.transform.position = liveTile.transform.Find("tile#").position + Vector3.back * 10f;
                    townTowerEffectDir[key] = res;
                }, ELoadType.Default);
            }
            else
            {
                if (townTowerEffectDir[key] != null)
                {
                    townTowerEffectDir[key].SetActive(false);
                    townTowerEffectDir[key].SetActive(true);
                }

            }

        }
        /// <summary>
        /// Parks the volley under the hidden container and pools it; the key is removed even while
        /// its load is pending.
        /// </summary>
        public void ClearTownTowerEffect(int key)
        {
            if (townTowerEffectDir.ContainsKey(key))
            {
                if (townTowerEffectDir[key] != null)
                {
                    townTowerEffectDir[key].transform.SetParent(cachePoolGroup);
                    townTowerEffectList.Add(townTowerEffectDir[key]);
                }
                townTowerEffectDir.Remove(key);
            }
        }

        public void ClearAllTownTowerEffect()
        {
            List<int> ListKeys = new List<int>(townTowerEffectDir.Keys);
            for (int i = 0; i < ListKeys.Count; i++)
            {
                var key = ListKeys[i];
                ClearTownTowerEffect(key);
            }
        }

        #region 建筑建造
        /// <summary>
        /// Construction effects per building tile key, using the same placeholder-and-pool scheme
        /// as the volley effects.
        /// </summary>
        private Dictionary<int, GameObject> mapBuildingBuildEffectDir = new Dictionary<int, GameObject>();
        private List<GameObject> mapBuildingBuildEffectList = new List<GameObject>(); //预存地图特效池

        /// <summary>
        /// Shows the construction effect on a building tile once per key, 10 units along -z from
        /// the tile# anchor, and ignores null data. The prefab loaded is MapTowerRepairEffectPath.
        /// </summary>
        public void CreateMapBuildingBuildEffect(MapTileBuildingData _data)
        {
            if (_data == null)
            {
                return;
            }
            int key = MapUtils.UVToInt(_data.u, _data.v);
            if (!mapBuildingBuildEffectDir.ContainsKey(key))
            {
                mapBuildingBuildEffectDir.Add(key, null);                             //首次创建
                if (mapBuildingBuildEffectList.Count > 0)                         //判断预存池是否有可用的特效
                {
                    TileDataInfo liveTile = mapView.GetLiveTile(_data.u, _data.v, true);
                    if (liveTile == null)
                    {
                        return;
                    }
                    GameObject item = mapBuildingBuildEffectList[0];
                    item.name = key.ToString();
                    item.transform.SetParent(mapBuildingBuildingEffect);
                    item.gameObject.layer = mapBuildingBuildingEffect.gameObject.layer;
                    item.transform.position = liveTile.transform.Find("tile#").position + Vector3.back * 10f;
                    item.transform.localScale = Vector3.one;
                    mapBuildingBuildEffectDir[key] = item.gameObject;
                    mapBuildingBuildEffectList.RemoveAt(0);
                    return;
                }
                ResourceTool.CreatObj(MapTowerRepairEffectPath, delegate (GameObject res)
                {
                    if (null == res)
                    {
                        return;
                    }

                    if (this == null || mapView == null)
                    {
                        Destroy(res);
                        return;
                    }
                    if (mapView.IsOutArea(_data.u, _data.v))
                    {
                        mapBuildingBuildEffectDir.Remove(key);
                        Destroy(res);
                        return;
                    }
                    TileDataInfo liveTile = mapView.GetLiveTile(_data.u, _data.v);
                    if (liveTile == null)
                    {
                        mapBuildingBuildEffectDir.Remove(key);
                        Destroy(res);
                        return;
                    }
                    if (!mapBuildingBuildEffectDir.ContainsKey(key))
                    {
                        // 等待加载过程中被删除
                        Destroy(res);
                        return;
                    }
                    if (mapBuildingBuildEffectDir[key] != null)
                    {
                        Destroy(mapBuildingBuildEffectDir[key]);
                    }
                    res.name = key.ToString();
                    res.transform.SetParent(mapBuildingBuildingEffect);
                    res.layer = mapBuildingBuildingEffect.gameObject.layer;
                    res.transform.position = liveTile.transform.Find("tile#").position + Vector3.back * 10f;
                    res.transform.localScale = Vector3.one;
                    mapBuildingBuildEffectDir[key] = res;
                }, ELoadType.Default);
            }
        }

        /// <summary>
        /// Pools the construction effect under the hidden container and forgets the key.
        /// </summary>
        public void ClearMapBuildingBuildEffect(int key)
        {
            if (mapBuildingBuildEffectDir.ContainsKey(key))
            {
                if (mapBuildingBuildEffectDir[key] != null)
                {
                    mapBuildingBuildEffectDir[key].transform.SetParent(cachePoolGroup);
                    mapBuildingBuildEffectList.Add(mapBuildingBuildEffectDir[key]);
                 
                }
                mapBuildingBuildEffectDir.Remove(key);
            }
        }
        public void ClearAllMapBuildingBuildEffect()
        {
            List<int> ListKeys = new List<int>(mapBuildingBuildEffectDir.Keys);
            for (int i = 0; i < ListKeys.Count; i++)
            {
                var key = ListKeys[i];
                ClearMapBuildingBuildEffect(key);
            }
        }

        #endregion

        #region tile特殊地块

        /// <summary>
        /// Special tile-area sprites per tile key and their pool; ClearMapTileArea moves entries
        /// from the map to the pool.
        /// </summary>
        Dictionary<int, SpriteRenderer> mapTileArea = new Dictionary<int, SpriteRenderer>();

        private List<SpriteRenderer> mapTileAreaList = new List<SpriteRenderer>();


        public void CreateMapTileArea(int key, int tileType)
        {
        }

        public void ClearMapTileArea(int key)
        {
            if (mapTileArea.ContainsKey(key))
            {
                if (mapTileArea[key] != null)
                {
                    mapTileArea[key].transform.SetParent(cachePoolGroup);
                    mapTileAreaList.Add(mapTileArea[key]);
                }
                mapTileArea.Remove(key);
            }
        }

        public void ClearAllMapTileArea()
        {
            List<int> ListKeys = new List<int>(mapTileArea.Keys);
            for (int i = 0; i < ListKeys.Count; i++)
            {
                var key = ListKeys[i];
                ClearMapTileArea(key);
            }
        }

        #endregion
        #endregion

        #region 晚上模式
        public void CreateNightLight(MapTileData _data)
        {

        }
        /// <summary>
        /// Night-light objects per tile key and their pool, managed by the clear methods below.
        /// </summary>
        Dictionary<int, GameObject> NightLightDic = new Dictionary<int, GameObject>();
        private List<GameObject> NightLightCacheList = new List<GameObject>(); //预存池
        public void ClearNightLight(int key)
        {
            if (NightLightDic.ContainsKey(key))
            {
                if (NightLightDic[key] != null)
                {
                    NightLightDic[key].transform.SetParent(cachePoolGroup);
                    NightLightCacheList.Add(NightLightDic[key]);
                }
                NightLightDic.Remove(key);
            }
        }
        public void ClearAllNightLight()
        {
            List<int> ListKeys = new List<int>(NightLightDic.Keys);
            for (int i = 0; i < ListKeys.Count; i++)
            {
                var key = ListKeys[i];
                ClearNightLight(key);
            }
        }
        private Dictionary<string, Sprite> mapNightSprite = new Dictionary<string, Sprite>();
        private Dictionary<string, Material> mapNightMat = new Dictionary<string, Material>();

        #endregion
        #region 清理数据
        /// <summary>
        /// Removes every per-tile effect for one tile key when the tile's data changes. Each clear
        /// method does nothing for a key it does not track, so calling all of them is harmless for
        /// any tile.
        /// </summary>
        public void ClearAllEffectForMapTileUpdate(int key)
        {
            ClearProtect(key);      //保护罩
            ClearPosMonster(key);    //怪物
            ClearCitySkinEffect(key);     //换皮
            ClearBuildingArea(key);//建筑领地
            ClearArmamentAtkPoint(key);//军备激活
            ClearTownTowerEffect(key);//箭塔特效
            ClearMapBuildingBuildEffect(key);//建筑建造
            ClearMapTileArea(key);//特殊地块
            ClearNightLight(key);//夜光草
            ClearInjured(key);
            ClearCityFightEffect(key);
        }

        /// <summary>
        /// Empties every bookkeeping list and dictionary, releases the two atlas asset names,
        /// removes the bird, shadow and cloud timers and disposes the loader. Scene objects are not
        /// destroyed here; only the references are dropped, so pooled and live objects stay
        /// wherever they are parented.
        /// </summary>
        public void ClearData()         //清理
        {
            if (LineList != null)
            {
                LineList.Clear();
            }
            if (monsterDir != null)
            {
                monsterDir.Clear();
            }
            if (ProtectDir != null)
            {
                ProtectDir.Clear();
            }
            monsterPool.Clear();
            ProtectList.Clear();
            materialDic.Clear();
            monsterMarkDir.Clear();
            InjuredDir.Clear();
            citySkinDir.Clear();
            citySkinList.Clear();
            citySkinSprite.Clear();
            // The skin atlas name is set only after a skin load, so it may still be null here.
            if (citySkinSpriteAssetName != null)
            {
                ResourceTool.ReleaseObj(citySkinSpriteAssetName);
            }
            FightEffectDic.Clear();
            mapBuildingAreaDic.Clear();
            mapBuildingAreaList.Clear();
            mapBuildingAreaParent.Clear();
            SocArmamentAtkPointDic.Clear();
            mapTileArea.Clear();
            mapTileAreaList.Clear();
            mapBuildingAreaSprite.Clear();
            ResourceTool.ReleaseObj(mapBuildingAreaSpriteAssetName);
            mapBuildingAreaMat.Clear();
            townTowerEffectDir.Clear();
            townTowerEffectList.Clear();
            cityFightStoneDir.Clear();
            mapBuildingBuildEffectDir.Clear();
            mapBuildingBuildEffectList.Clear();
            NightLightDic.Clear();
            NightLightCacheList.Clear();
            mapNightSprite.Clear();
            mapNightMat.Clear();
            cloudShadowList.Clear();
            cloudList.Clear();
            shadowPool.Clear();
            cloudPool.Clear();
            TimerManager.RemoveTimer(CreateBrid);
            TimerManager.RemoveTimer(RamdonShowShadow);
            TimerManager.RemoveTimer(CreateCloud);
            loader.Dispose();
            monsterMarkDir.Clear();

            monsterMaterialRef.Clear();
            brid = null;
            m_currentLineCount = 0;
        }

        #endregion

        /// <summary>
        /// Drops the singleton reference and nothing else; ClearData is the method that releases
        /// bookkeeping, timers and the loader.
        /// </summary>
        public void Dispose()
        {
            instance = null;
        }

        #region 资源加载
        /// <summary>
        /// Loader for monster materials and the territory material; created in the constructor and
        /// disposed in ClearData.
        /// </summary>
        private AorLoader loader;
        const string MapMonsterMarkPath = "Effect/Ui_effect/jiaozhandongtai_effect/jiaozhandongtai_effect";
        const string DamageFightEffectPath = "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_smoke1_effect";
        const string RiskFightEffectPath = "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_smoke2_effect";
        const string MapTownFightEffectPath = "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_rock_effect";
        const string ArmyLinePath = "TSUprefabs/MapView/MapLineRender";
        const string TileFightEffectPath = "Effect/Ui_effect/chengchizhandou_effect/chengzhizhandou1_1_effect";
        const string CityFightEffectPath = "Effect/Ui_effect/chengchizhandou_effect/chengzhizhandou2_2_effect";
        const string MonsterFightEffectPath = "Effect/Scenes_effect/fashengzhandou_effect/fashengzhandou_effect";
        const string FightYellowPath = "Effect/Ui_effect/guozhanjintutiao_effect/guozhanjianhong_effect";
        /// <summary>
        /// Volley prefabs that CreateBowTowerAttackEffect chooses by the Area attribute.
        /// </summary>
        const string MapTowerAtttackEffectPath0 = "Effect/scenesEffect/jianta_attack/jianta_attack";           //1
        const string MapTowerAtttackEffectPath1 = "Effect/scenesEffect/jianta_attack/jianta_attack 1";         //2
        const string MapTowerAtttackEffectPath2 = "Effect/scenesEffect/jianta_attack/jianta_attack 2";         //3
        /// <summary>
        /// Prefab loaded by CreateMapBuildingBuildEffect.
        /// </summary>
        const string MapTowerRepairEffectPath = "Effect/scenesEffect/xiufu_effect/xiufu_Effect";
        const string MapBuildingBuildEffectPath = "Effect/Ui_effect/zhuzhajianzao_effect/zhuzhajianzao_effect";
        const string MonsterPrefabPath = "Role/Role2D/NPC_world/NpcWorld/NPC_world_prefab";
        const string DiedEffectPath = "Effect/uiEffect/UI_xingjun_effect/UI_xingjun_siwang_effect";
        const string MapBuildingAreaSpritePath = "Atlas/MapView/RGB/MapView_RGB";
        const string MapBuildingAreaMatPath = "Atlas/MapView/RGB/MapViewMat";
        #endregion
        #region  主城换皮
        /// <summary>
        /// City skin object per tile key, named after the skin config id it shows; null while its
        /// prefab loads.
        /// </summary>
        private Dictionary<int, GameObject> citySkinDir = new Dictionary<int, GameObject>();
        /// <summary>
        /// Pooled skins under the hidden container. CreateCitySkinEffect finds one by name, so a
        /// pooled skin is reused only for the same skin id.
        /// </summary>
        private List<GameObject> citySkinList = new List<GameObject>();       //换皮池
        #endregion
    }
}
