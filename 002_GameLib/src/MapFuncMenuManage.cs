/*
 * Builds, fills and hides the two floating function menus of the big map: one anchored on a tapped
 * tile and one for a selected marching army. Both menus come from the same loaded prefab through
 * CreateFuncUI, and each Show method calls itself again from the prefab's init callback when its
 * controller does not exist yet. lastSelectData holds the one current selection: a TileMapData45R
 * for an open tile menu, an int for the select-only highlight, a MapArmyData for the army menu, or
 * null. HideFuncMenu picks which menu to close from that type, so each Show method hides the old
 * selection before it stores the new one. Button presses go to OnFuncClick, which hands the action
 * to the tile's data object or handles bookmarking, sharing, collecting, moving and viewing
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HonorCore;
using HonorCore.Config;
using System;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.Components;

namespace GameLib
{
/// <summary>
///  4.5传送门锚点处理菜单
/// </summary>
public class MapFuncMenuManage
{
/// <summary>
/// Lazily created on the first read of Inst, so one manager holds both menus and the shared
/// selection for the whole game.
/// </summary>
private static MapFuncMenuManage instance;
public static MapFuncMenuManage Inst
{
    get
    {
        if(instance==null)
        instance = new MapFuncMenuManage();
        return instance;
    }
}

#region 菜单公有部分

/// <summary>
/// Current selection: a TileMapData45R while the tile menu is open, the tile's position int in
/// select-only mode, a MapArmyData for the army menu, or null when nothing is shown; the Is*Open
/// and Hide methods dispatch on this type.
/// </summary>
public object lastSelectData;

/// <summary>
/// Set by Init; its camera places the tile menu and its live tiles anchor it, so Init must run
/// before either ShowFuncMenu overload.
/// </summary>
private MapTileView mapView;

public void Init(MapTileView _mapView)
{
    this.mapView = _mapView;
}

/// <summary>
/// Tile menu controller, placed on the UI back layer over the tile; null until the first load
/// completes.
/// </summary>
public FuncMenuController floatingFuncUI;
/// <summary>
/// Army menu controller, parented directly under the map view controller's transform.
/// </summary>
public FuncMenuController armyfloatingFuncUI;

private const string CirclePath = "TSUprefabs/MapView/FunctionCircle";
/// <summary>
/// Parent of the most recent CreateFuncUI request; a load that finishes after a newer request has
/// replaced it is thrown away.
/// </summary>
Transform NowShowParent;
/// <summary>
/// Loads the menu prefab asynchronously; isFloat chooses whether the result becomes the tile menu
/// or the army menu, and initEnd becomes the controller's InitCallback so the caller can rerun once
/// the menu is ready.
/// </summary>
void CreateFuncUI(Transform trans, System.Action initEnd,bool isFloat = true)
{
    // Recorded before the load starts so the callback can tell whether this is still the latest
    // request.
    NowShowParent = trans;
    ResourceTool.CreatObj(CirclePath, (_go) =>
    {
        // Drops the loaded object when the anchor was destroyed during the load (Unity's null
        // check) or another request came in after this one.
        if(trans == null || NowShowParent != trans)
        {
            UnityEngine.GameObject.Destroy(_go);
            return;
        }
        GameObject go = _go.gameObject;

        // Any previous instance of the same kind is destroyed before the field is replaced, so at
        // most one tile menu and one army menu stay alive from these loads.
        if (isFloat)
        {
            if (floatingFuncUI != null)
            {
                GameObject.Destroy(floatingFuncUI.gameObject);
            }
            floatingFuncUI = go.GetComponent<FuncMenuController>();
            go.SetActive(true);
            RectTransform rectTran = go.GetComponent<RectTransform>();
            AorUIManager uiManager = AppMain.Instance.GetManager<AorUIManager>();
            // Registers the menu to follow the anchor through the map camera, scaled uniformly by
            // 3.74 with height matching.
            uiManager.AddFloatingUiItemToUIBackLayer(trans, rectTran, mapView.viewCamera, Vector2.zero, Vector2.zero,
                ScaleType.UniformScale, 3.74f, ScaleModeType.HeightMatch);
            // Set after registration so the callback only fires once the menu has been placed.
            floatingFuncUI.InitCallback = initEnd;
        }
        else
        {
            if (armyfloatingFuncUI != null)
            {
                GameObject.Destroy(armyfloatingFuncUI.gameObject);
            }
            armyfloatingFuncUI = go.GetComponent<FuncMenuController>();
            // The army menu sits at the anchor's origin with unit scale instead of floating over a
            // tile.
            go.transform.SetParent(trans);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            armyfloatingFuncUI.InitCallback = initEnd;
        }
        
     },ELoadType.Default,true, isFloat?Main.Inst.GetManager<AorUIManager>().UIBackLayer:null);
}

/// <summary>
/// 在传送门锚点处弹出菜单
/// </summary>
/// <param name="u">The x coordinate.</param>
/// <param name="v">The y coordinate.</param>
public void ShowFuncMenu(int u,int v,CallBack callback=null)
{
    // Coordinates outside the map or tiles that are not currently live produce no menu.
    if (mapView.IsOutArea(u, v))
        return;
    TileShowInfo anchorObj = mapView.GetLiveTile(u,v);
    if (anchorObj == null)
    {
        return;
    }
    Transform anchor = anchorObj.transform;
    // Looks up the stored tile data for this cell; its u and v can differ from the tapped u and v,
    // and its position int is what the toggle check compares.
    TileMapData45R _dataTile = MapModel.Instance.FindTileMapData(u, v);
    int num = MapUtils.UVToInt(_dataTile.u,_dataTile.v);
    // Tapping the tile whose menu is already open closes it instead of rebuilding it.
    if (IsOpenTileMapFuncMenu(num))
    {
        HideFuncMenu(true);
        return;
    }
    // The second argument is true only for towns, player cities, monsters and map buildings.
    MapTileData _data = MapModel.Instance.GetMapTileData(_dataTile.GetPosInt,
        TileMapData.IsMapTown(_dataTile.spriteId) || TileMapData.IsPlayerCity(_dataTile.spriteId) || TileMapData.IsMonstor(_dataTile.spriteId) || TileMapData.IsMapBuilding(_dataTile.spriteId)
        ) ;
    // First use: load the prefab and rerun this whole method with the same arguments from its init
    // callback.
    if (floatingFuncUI == null)
    {
        CreateFuncUI(anchor, () => ShowFuncMenu(u, v, callback),true);
        return;
    }

    floatingFuncUI.transform.SetAsLastSibling();
    floatingFuncUI.infoPanel.gameObject.SetActive(true);
    // For a town, u and v are replaced by the town's city position, which then drives the
    // coordinate label, the position button, the function list and the copies sent on button
    // presses.
    if (TileMapData.IsMapTown(_dataTile.spriteId))
    {
        u = (int)((MapTileTownData)_data).GetCityPos().x;
        v = (int)((MapTileTownData)_data).GetCityPos().y;
        ((MapTileTownData)_data).UpdataDefencerArmy(()=> {
            floatingFuncUI.transform.SetAsLastSibling();
        });
    }

    bool isMapBuilding = false;
    bool isMapBossMonster = false;
    if (_data != null)
    {
        if (_data is MapTileBuildingData)
        {
            isMapBuilding = true;
        }
        else if (_data is MapTileMonsterBossData)
        {
            isMapBossMonster = true;
        }
    }
    MapFuncUIConfig uiConfig = null;
    // The info panel's offset comes from MapFuncUIConfig keyed by the tile data type; tiles
    // without data or config use the fixed fallback.
    if (_data!=null&&ConfigManager.Instance.IsExistConfigFromDic<MapFuncUIConfig>((long)_data.Type))
    {
        uiConfig = ConfigManager.Instance.GetConfigFromDic<MapFuncUIConfig>((long)_data.Type);
        floatingFuncUI.infoPanel.GetComponent<RectTransform>().anchoredPosition = StringUtils.Int2Vector2(uiConfig.InfoPanel);
    }
    else
    {
        floatingFuncUI.infoPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(6, -142); //玩家生命或王城
    }
   

    // The march and team panels belong to the army menu, so they are turned off on the tile menu.
    floatingFuncUI.transform.Find("MarchInfoPanel").gameObject.SetActive(false);
    floatingFuncUI.transform.Find("TeamInfoPanel").gameObject.SetActive(false);

    floatingFuncUI.transform.Find("ResPointInfoPanel").GetComponent<MapResPointFloatingInfoPanel>().SetPanel(_dataTile);
    #region 野外进度条
    var infoProgPanel = floatingFuncUI.transform.Find("ProgressInfoPanel").GetComponent<MapFloatingFuncProgressPanel>();
    if (uiConfig != null)
    {
        // The progress panel's default position also comes from the config, with (8, -100) when
        // there is none.
        infoProgPanel.mDefaultPos = StringUtils.Int2Vector2(uiConfig.ProgressInfoPanel);
    }
    else
    {
        infoProgPanel.mDefaultPos = new Vector3(8, -100, 0);//默认野外状态
    }
    infoProgPanel.SetPanel(_data);
    #endregion
    // A fresh event drops listeners from the previous tile, since the controller is reused.
    floatingFuncUI.posBtn.onClick = new Button.ButtonClickedEvent();
    if (TileMapData.IsMapTown(_dataTile.spriteId))
    {
        floatingFuncUI.text1.text = ColorTools.HandlerTextAddColor(new Color32(115, 251, 62, 255), Lang.get("Common_PositionShow", u,v));
        floatingFuncUI.posBtn.onClick.AddListener(() =>
        {
            FunctionGuide.Instance.GuideMapView_Pos(u, v, null, MapJumpType.JustShowSelect);
        });
    }
    else
    {
        floatingFuncUI.text1.text = ColorTools.HandlerTextAddColor(new Color32(115, 251, 62, 255), Lang.get("Common_PositionShow", _dataTile.u, _dataTile.v));
        floatingFuncUI.posBtn.onClick.AddListener(() =>
        {
            FunctionGuide.Instance.GuideMapView_Pos(_dataTile.u, _dataTile.v, null, MapJumpType.JustShowSelect);
        });
    }
    //地址名
    MapAreaTownConfig currMapArea = MapModel.Instance.GetMapAreaTownForUV(_dataTile.u,_dataTile.v);
    string str = MapUtils.GetTownDiamondPosName(currMapArea,_dataTile.u,_dataTile.v);
    if (TileMapData.IsMapTown(_dataTile.spriteId))
    {
        MapTileTownData townData = _data as MapTileTownData;
        if (townData.State == MapCityState.Fighting)
        {
            string countStr = _dataTile.GetPosInt.ToString();
            if (townData.IsNpcCity() == false)
            {
                string armyName = townData.armGroupName;
                Color color = ColorTools.Qulity_red;
                if (SociatySystemModel.Inst.HasSociaty()  && SociatySystemModel.Inst.MySociatyData.Uid == townData.armyGroupUid.ToString())
                {
                    color = ColorTools.Qulity_Green;
                }
                armyName = ColorTools.HandlerTextAddColor(color, armyName);
            }
        }
    }
    floatingFuncUI.text2.text =  str;

    #region 按钮收藏
    // The bookmark and share buttons clear old listeners for the same reason and always act on the
    // stored tile data, not on the town-adjusted u and v.
    AorButton favorBtn = floatingFuncUI.infoPanel.Find("Collect").GetComponent<AorButton>();
    favorBtn.gameObject.SetActive(true);
    favorBtn.onClick.RemoveAllListeners();
    favorBtn.onClick.AddListener(()=>{
        OnFuncClick(PlayerMapFunc.ShouCang, _dataTile);
    });
    #endregion

    #region 按钮分享
    AorButton shareBtn = floatingFuncUI.infoPanel.Find("Share").GetComponent<AorButton>();
    shareBtn.gameObject.SetActive(true);
    shareBtn.onClick.RemoveAllListeners();
    shareBtn.onClick.AddListener(()=>{
        OnFuncClick(PlayerMapFunc.FenXiangZuoBiao, _dataTile);
    });
    #endregion

    // names and icons are built in the same order as funcs, so a button's index maps straight back
    // to funcs[index].
    List<string> names = new List<string>();
    List<string> icons = new List<string>();
    List<PlayerMapFunc> funcs = GetTileFuncList(_dataTile, u, v);
    for (int i = 0; i < funcs.Count; i++)
    {
        names.Add(GetFuncNameWithType(funcs[i]));
        icons.Add(GetMapTileFuncIcon(funcs[i]));
    }
    Transform btnsParent = floatingFuncUI.transform.Find("BtnS");
    GameObject go = floatingFuncUI.transform.Find("BtnPref").gameObject;
    // The press handler checks the index against funcs before use and stores monster data in
    // FormationManager ahead of the action so the formation screens can read it.
    floatingFuncUI.InitFuncBtn(btnsParent, go, names, icons, (index, trans) =>
    {
        if (funcs == null || index >= funcs.Count)
            return;

        MapTileMonsterData monsterData = _data as MapTileMonsterData;
        if (monsterData != null)
        {
            FormationManager.Instance.curChoosedata = monsterData;
            FormationManager.Instance.MonsterPower = monsterData.Config.RecommendSoliderNum;
        }
         TileMapData45R dataTile = null;
        // A copy takes the town's (or the tapped cell's) u and v, so _dataTile, which the bookmark
        // and share buttons and the selection keep, stays as it is.
        dataTile = new TileMapData45R();
        dataTile.spriteId = _dataTile.spriteId;
        dataTile.u = u;
        dataTile.v = v;
        // The copy keeps the original spriteId, so OnFuncClick still treats the cell by its tile
        // type.
        OnFuncClick(funcs[index], dataTile);
    }, true,_data);

    GameObject selcetBg = floatingFuncUI.transform.Find("select").gameObject;
    // The selection frame is hidden for player cities and towns and shown for every other tile.
    bool isPlayerCityOrTown = TileMapData.IsPlayerCity(_dataTile.spriteId) || TileMapData.IsMapTown(_dataTile.spriteId);
    selcetBg.gameObject.SetActive(!isPlayerCityOrTown);

    // Hides the previous selection first; this clears lastSelectData and all building area
    // effects, which is why lastSelectData is assigned and the building area created only
    // afterwards.
    HideFuncMenu(true);
    //当前显示城市是城市，那么则显示整个城市。否则显示idle上的城市
    if (TileMapData.IsMapTown(_dataTile.spriteId)||TileMapData.IsPlayerCity(_dataTile.spriteId) )
    {
        // Cities and towns anchor the menu on the live tile's ShowTile for the stored cell; other
        // tiles use the tapped tile's transform.
        floatingFuncUI.ShowUI(mapView.GetLiveTile(_dataTile.u, _dataTile.v).ShowTile);
    }
    else
    {
        floatingFuncUI.ShowUI(anchor);
    }

    MapCityFloatingInfoPanel infoCityPanel = floatingFuncUI.transform.Find("CityInfoPanel").GetComponent<MapCityFloatingInfoPanel>();
    infoCityPanel.SetPanel(_data as MapTileTownData);

    // Storing the tile here is what makes IsOpenTileMapFuncMenu report this tile as open and
    // HideFuncMenu pick the tile menu.
    lastSelectData = _dataTile;
    if (callback!=null)
    {
        callback.Invoke();
    }

    // Created after the hide above, because that hide clears every building area.
    if(isMapBuilding)
    {
        MapEffectManage.Inst.CreateMapBuildingArea(_data as MapTileBuildingData);
    }
}
#endregion

#region 玩家菜单
// 编辑状态选中...
bool isShowSelectBg;
/// <summary>
/// Switches an open tile menu to a bare selection frame that closes itself after 2.4 seconds;
/// lastSelectData must hold a TileMapData45R when this runs.
/// </summary>
public void JustShowSelectBg()
{
    if (floatingFuncUI == null)
        return;

    // Together with the int selection set below, this flag is what JustShowTimer checks before
    // hiding.
    isShowSelectBg = true;
    floatingFuncUI.transform.Find("InfoPanel").gameObject.SetActive(false);
    floatingFuncUI.transform.Find("BtnS").gameObject.SetActive(false);
    floatingFuncUI.transform.Find("CityInfoPanel").gameObject.SetActive(false);

    MapFloatingFuncProgressPanel progInfoPanel = floatingFuncUI.transform.Find("ProgressInfoPanel").GetComponent<MapFloatingFuncProgressPanel>();
    progInfoPanel.SetPanel(null);

    // From here the selection is stored as the position int, so IsOpenTileMapFuncMenu matches by
    // position without checking whether the menu is visible.
    lastSelectData = (lastSelectData as TileMapData45R).GetPosInt;

    floatingFuncUI.transform.Find("select").gameObject.SetActive(true);
    // Removing the timer before adding it restarts the 2.4-second countdown when this is called
    // repeatedly.
    TimerManager.RemoveTimer(JustShowTimer);
    TimerManager.AddTimer((2.4f), JustShowTimer);
}

/// <summary>
/// Timer target of JustShowSelectBg; it does nothing once the selection has changed to a tile, an
/// army or null.
/// </summary>
public void JustShowTimer()
{
    //自动隐藏面板...
    if (!(lastSelectData is int) || !isShowSelectBg)
        return;
    // The controller converts to bool through Unity's object-to-bool conversion, so this calls
    // HideFuncMenu(bool, bool) with needResetLast true while the menu exists.
    HideFuncMenu(floatingFuncUI);
}
#endregion 

#region 大地图菜单
/// <summary>
/// Builds the army menu for a marching army; like the tile overload it loads the prefab on first
/// use and reruns itself when ready.
/// </summary>
public void ShowFuncMenu(MapArmyData _ArmyData)
{
    // The loaded army menu is parented under the map view controller rather than over a tile.
    if (armyfloatingFuncUI == null)
    {
         Transform anchor = MapModel.Instance.GetMapViewCotroller().transform;
        CreateFuncUI(anchor, () => ShowFuncMenu(_ArmyData),false);
        return;
    }

    armyfloatingFuncUI.gameObject.SetActive(true);

    //底部菜单
    List<PlayerMapFunc> stateFuncs = _ArmyData.GetTileFuncList();
    armyfloatingFuncUI.gameObject.name = "FunctionCircle";
    armyfloatingFuncUI.text1.GetComponent<Text>().text = Lang.get("Map_Army_Taget") + ColorTools.HandlerTextAddColor(new Color32(115, 251, 62, 255), Lang.get("Common_PositionShow", (int)_ArmyData.endPos.x,(int)_ArmyData.endPos.y));
    armyfloatingFuncUI.posBtn.onClick = new Button.ButtonClickedEvent();
    armyfloatingFuncUI.posBtn.onClick.AddListener(() =>
        {
            FunctionGuide.Instance.GuideMapView_Pos((int)_ArmyData.endPos.x, (int)_ArmyData.endPos.y, null, MapJumpType.JustShowSelect);
        });


    #region 大地图行军
    armyfloatingFuncUI.transform.Find("CityInfoPanel").gameObject.SetActive(false);

    // A gathering army in the JiJieDaGuai state shows the team panel; every other army shows the
    // single march panel.
    if (_ArmyData.IsJieJi&& _ArmyData.State == FormationState.JiJieDaGuai)
    {
        Transform teamInfoPanel = armyfloatingFuncUI.transform.Find("TeamInfoPanel");
        teamInfoPanel.gameObject.SetActive(true);
        teamInfoPanel.GetComponent<MapTeamMarchFloatingInfoPanel>().Data =_ArmyData;
        armyfloatingFuncUI.transform.Find("MarchInfoPanel").gameObject.SetActive(false);
    }
    else
    {
        Transform armyInfoPanel = armyfloatingFuncUI.transform.Find("MarchInfoPanel");
        armyInfoPanel.gameObject.SetActive(true);
        armyInfoPanel.GetComponent<MapMarchFloatingInfoPanel>().SetPanel(_ArmyData);
        armyfloatingFuncUI.transform.Find("TeamInfoPanel").gameObject.SetActive(false);
    }

    // The resource point, progress, bookmark and share parts of the shared prefab do not apply to
    // armies and are hidden.
    armyfloatingFuncUI.transform.Find("ResPointInfoPanel").gameObject.SetActive(false);

    //2046野外进度条不显示
    armyfloatingFuncUI.transform.Find("ProgressInfoPanel").gameObject.SetActive(false);

    AorButton favorBtn = armyfloatingFuncUI.infoPanel.Find("Collect").GetComponent<AorButton>();
    favorBtn.gameObject.SetActive(false);

    AorButton shareBtn = armyfloatingFuncUI.infoPanel.Find("Share").GetComponent<AorButton>();
    shareBtn.gameObject.SetActive(false);
    #endregion

    List<string> names = new List<string>();
    List<string> icons = new List<string>();
    for (int i = 0; i < stateFuncs.Count; i++)
    {
        names.Add(GetFuncNameWithType(stateFuncs[i]));
        icons.Add(_ArmyData.GetArmyFuncIcon(stateFuncs[i]));
    }
    // Each press looks the army up again in the message queue by sid and queue type, so the action
    // runs on the current queue data; if the entry is gone the menu simply closes.
    armyfloatingFuncUI.InitFuncBtn(names, icons, (index, trans) =>
    {
        var data = MSGQuequeManager.Inst.GetMSGQueue(_ArmyData.armySid, _ArmyData.QueueType);
        if (data == null)
        {
            HideFuncMenu(true);
            return;
        }
        MapArmyData armyData =data.Arg as MapArmyData;
        armyData.UseArmyFunction(stateFuncs[index]);
    },true);

    // Hides the previous selection before showing and storing the new one, as in the tile
    // overload.
    HideFuncMenu(true);
    armyfloatingFuncUI.ShowUI();
    // Lets IsOpenArmyFuncMenu and HideFuncMenu recognise the army menu.
    lastSelectData = _ArmyData;

    BriefTextPicHandler.ShowLabel(armyfloatingFuncUI.text2, 1, null);
}

/// <summary>
/// Once per second, while the army menu is active and an army is selected, writes the army's
/// remaining queue time into text2 in hours, minutes and seconds.
/// </summary>
void OnTimerForArmyLine()
{
    if (armyfloatingFuncUI == null || armyfloatingFuncUI.isActiveAndEnabled == false)
        return;

    MapArmyData armyData = lastSelectData as MapArmyData;
    if (armyData == null)
        return;
    // Rescheduled before the queue lookup, so a missing queue entry skips one update but keeps the
    // loop running; closing the menu or changing the selection ends it.
    TimerManager.AddTimer(1, OnTimerForArmyLine);

    MSGQueueItemData data = null;
    if (armyData.IsMineArmy)
    {
        data = MSGQuequeManager.Inst.GetMSGQueue(MSGQueueType.Formation, armyData);
    }
    else
    {
        data = MSGQuequeManager.Inst.GetMSGQueue(MSGQueueType.OtherArmyState, armyData);
    }

    if (data == null)
        return;

    // LeftTime is in seconds, e.g. 3725 becomes 1 hour, 2 minutes, 5 seconds.
    armyfloatingFuncUI.text2.GetComponent<Text>().text = TimeUtils.ConvertSecondSTo_h_m_s(data.LeftTime);
}

#endregion

//点击菜单触发事件
public bool OnFuncClick(PlayerMapFunc type,TileMapData45R _dataTile,params object[] args)
{
    MapTileData mapTileData = null;
    List<MapArmyData> armyDatas = new List<MapArmyData>();
    List<int> armyIDs = new List<int>();
    
    CallBack<int> callback = null;
    // Resolves the tile's current data from the stored map; the _dataTile passed in may be a copy
    // carrying only spriteId, u and v.
    if (_dataTile != null)
    {
        TileMapData45R data = MapModel.Instance.FindTileMapData(_dataTile.u,_dataTile.v);
        mapTileData =MapModel.Instance.GetMapTileData(data.GetPosInt,true) ;
    }
    // Tiles with data pass every action except share and bookmark to their own UseMapTileFunction;
    // a false result returns false and leaves the menu as it is.
    if (mapTileData != null && type != PlayerMapFunc.FenXiangZuoBiao && type != PlayerMapFunc.ShouCang )
    {
        bool isNeedFormationFunction = mapTileData.UseMapTileFunction(mapView,type,_dataTile.u, _dataTile.v, args);
        if (!isNeedFormationFunction )
        {
            return false;
        }
    }else
    {
        // Reached for share and bookmark, or for any action when the tile has no data object.
        switch (type)
        {
        case PlayerMapFunc.CaiJi:
                // Collecting needs the player level to reach the resource's LvLimit, e.g. a level
                // 10 point at player level 8 shows the tip and returns false.
                int resLevel = TileMapData.GetResConfig(_dataTile.spriteId).LvLimit;
                if (resLevel > PlayerModel.Inst.Lv)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Map_ResCollect_Tip", resLevel), 0.5f, 0f, false);
                    return false;
                }
                // Runs once a formation is chosen: skipped on a dummy map, then checked by
                // ForamtionStateCheck before the march request.
                callback = (formationIndex) =>
                {
                    if (MapModel.Instance.DummyMap)
                        return;
                    FormationData formationData = FormationManager.Instance.FormationDic[formationIndex];
                    ForamtionStateCheck(formationData, type, () =>
                    {
                        ResType resType = (ResType)(int)TileMapData.GetResConfig(_dataTile.spriteId).output[0];
                        // When the warehouse for the resource's first output type needs checking
                        // and is full, the march only goes out after the player confirms;
                        // otherwise it is sent straight away.
                        if (WarehouseModel.Inst.IsNeedOverflowCheck(resType) && WarehouseModel.Inst.IsOverflow(resType))
                        {
                            PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Army_Tip22",Lang.get(resType.ToString())), "", "" , Lang.get("Map_Army_Tip23"), Lang.get("Common_Cancel"),(infos =>{
                                MapNet net = GameNetBase.getNet<MapNet>();
                                // On the server's reply the formation window is closed and the
                                // local formation is marked as marching.
                                net.ArmyToMonsterRes(formationIndex, _dataTile.GetPosInt.ToString(), msg => {
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                                    FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
                                });
                            }));
                        }
                        else
                        {
                            MapNet net = GameNetBase.getNet<MapNet>();
                            net.ArmyToMonsterRes(formationIndex, _dataTile.GetPosInt.ToString(), msg => {
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                                    FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
                                });
                        }
                    });
                };
            // The tile menu closes before the formation window opens with the callback.
            HideFuncMenu(true);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default,FormationShowViewType.SelectFormationWindow, OpenSelectFormationType.GoToBattle, callback, _dataTile, mapView,type);
            break;
        case PlayerMapFunc.ShouCang:
            {
                    // Bookmarking stops at the VIP config's coordinate limit, e.g. 20 stored with
                    // a limit of 20 shows the tip and returns false.
                    if(FavoriteWindowModel.Inst.FavoriteDataList.Count>=VIPModel.Inst.GetCurrentBaseConfig().CoordCollectCount)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Map_Fav_Tip1", FavoriteWindowModel.Inst.FavoriteDataList.Count,VIPModel.Inst.GetCurrentBaseConfig().CoordCollectCount), 0.5f, 0f, false);
                        return false;
                    }
                TileMapData45R upDatadata = _dataTile;
                // Empty-point tiles are replaced by the stored tile data before the bookmark panel
                // opens.
                if(TileMapData.IsNonePoint(_dataTile.spriteId))
                {
                    upDatadata = MapModel.Instance.FindTileMapData(_dataTile.u, _dataTile.v);
                }
                FavoriteWindowModel.Inst.OpenCollectePanel(_dataTile.u, _dataTile.v, upDatadata, mapView);
            }
            break;
            case PlayerMapFunc.QianCheng:
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapCityMoveWin, ELoadType.Default,mapView,_dataTile.u,_dataTile.v);
                    HideFuncMenu(true);
            break;
        case PlayerMapFunc.FenXiangZuoBiao:
                    CommonModel.Inst.ShareMsgToChat(ShareType.Localization, _dataTile.u, _dataTile.v);
            break;
        case PlayerMapFunc.ChaKan:
                    // The info window gets data built from the tapped tile.
                    mapTileData = MapTileData.CreateData(_dataTile);

                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapResouresInfoWindow, ELoadType.Default,mapTileData);
                    break;
                case PlayerMapFunc.XuanZe_DiTuJianZhu:
                    if (SociatySystemModel.Inst.HasSociaty())
                    {
                        // Only members whose position value is at most Vice_President7 can open
                        // the building choice, and only when the society has a building it can
                        // place; others fall through silently.
                        if(SociatySystemModel.Inst.MySelf.Position <= SociatyPositionType.Vice_President7)
                        {
                            if (!SociatySystemModel.Inst.MySociatyData.HasCanBuildSocBuilding())
                            {
                                int lv = SociatySystemModel.Inst.MySociatyData.GetUnlockSocBuildingLv;
                                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_26", lv), 0.5f, 0f, false);
                                return false;
                            }
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapSociatyBuildingSelectBuildWindow, ELoadType.Default, mapView, _dataTile);
                        }                    
                    }
                    break;
            }
        }

    // Every action that gets here closes the menu without animation and clears the selection, then
    // reports success.
    HideFuncMenu(true,false);
    return true;
}

/// <summary>
/// 征召后检测场景与状态
/// </summary>
/// <param name="_formantion"></param>
/// <param name="callback"></param>
public void ForamtionStateCheck(FormationData _formantion, PlayerMapFunc type, CallBack callback,MapTileTownData _tileData = null)
{
    // A garrisoned formation must be recalled first; the player confirms, and the callback runs
    // through SendGarrisonCancelTeam.
    if (_formantion.CurrentState == FormationState.Garrison)
    {
        string str = Lang.get("Map_Army_Tip17", StringUtils.GetChineseNumDesc((int)_formantion.id),GetFuncNameWithType(type));
        PopViewManager.Instance.ShowConfirmView(str, "", "", infos => {
                FormationManager.Instance.SendGarrisonCancelTeam(callback);
            });
    }else if(_formantion.CurrentState == FormationState.Mapcity_Defense && _tileData != null && type == PlayerMapFunc.GongJiInteriorChengChi && _formantion.ArmyData.endPosInfo == _tileData.Config.id)
    {
        // A formation defending a city may attack that same city when the action is
        // GongJiInteriorChengChi and its end position matches the city's config id.
        callback();
    }
    else if (_formantion.CurrentState != FormationState.Idle)
    {
        // Any other busy formation shows its state tip and the callback never runs.
        FormationManager.Instance.ShowFormationStateTip(_formantion);
            return;
    }
    else
    {
        callback();
    }
}

/// <summary>
/// 矿区等保
/// </summary>
public void CheckMineProtect(Func<bool> chekFunc, CallBack _callback)
{
    // When the check passes, the player confirms before the callback runs and the menu closes;
    // otherwise the callback runs at once.
    if (chekFunc())
    {
        PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Army_Tip1"), "", "", infos => { _callback(); HideFuncMenu(true); });

    }
    else
    {
        _callback();
    }
}

/// <summary>
/// Same confirm-or-run pattern with a given tip text, but without closing the menu.
/// </summary>
void CommCheckFunc(Func<bool> chekFunc, string _Tip, CallBack _callback)
{
    if (chekFunc())
    {
        PopViewManager.Instance.ShowConfirmView(_Tip, "", "", infos => _callback());
    }else
    {
        _callback();
    }
}

/// <summary>
/// Passes a label for the army's destination, name plus level, to the callback; returning armies
/// get the player's own name and lord mansion level.
/// </summary>
public void GetArmyDestinationInfo(MapArmyData _ArmyData,CallBack<string> _callback)
{
    string targetName = "";
    // Checked before the destination type because a returning army heads home, not to its target.
    if (_ArmyData.State == FormationState.March_GoBack)
    {
        Color32 nameColor32 = GameUtils.GetPlayerNameColorInMap(PlayerModel.Inst.Uid);
        string lvStr = Lang.get("Common_Level_4", BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion));

        targetName = PlayerModel.Inst.Nickname + " " + lvStr;
        _callback(targetName);
        return;
    }
    switch (_ArmyData.endPosype)
    {
        case MapInfoType.role_show:

            // Player targets are fetched from the server, so the callback runs later and the
            // method returns before it.
            CommonModel.Inst.SendFindUserData(_ArmyData.endPosInfo, (data) =>
            {
                Color32 nameColor32 = GameUtils.GetPlayerNameColorInMap(data.Uid);
                string lvStr = Lang.get("Common_Level_4", data.Lv);

                targetName = data.Name + " " + lvStr;
                _callback(targetName);
            });
            return;
        case MapInfoType.resource:
            MapResourseConfig resMonsterLevel = ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(_ArmyData.endPosInfo);
            targetName = resMonsterLevel.name + " " + Lang.get("Common_Level_4", resMonsterLevel.Lv);
            break; 
        case MapInfoType.monster:
            MapMonsterConfig monsterMonsterLevel = ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(GameUtils.GetMonsterSidForUid(_ArmyData.endPosInfo));
            targetName = monsterMonsterLevel.name + " " + Lang.get("Common_Level_4",monsterMonsterLevel.Lv);
            break;
        case MapInfoType.mapcity:
            Vector2 pos = _ArmyData.State == FormationState.March_GoBack ? _ArmyData.startPos : _ArmyData.endPos;
            MiniMapTownData townData = MapTownModel.Instance.TownDataS[_ArmyData.endPosInfo];
            targetName = townData.config.name + " " + Lang.get("Common_Level_4", townData.Lv);
            break;
    }
    // Destination types not handled above give an empty label.
    _callback(targetName);
}

/// <summary>
/// Returns the functions shown for a tile; for towns u and v should be the city position, and the
/// stored tile there supplies the data.
/// </summary>
public List<PlayerMapFunc> GetTileFuncList(TileMapData45R _dataTile, int u, int v)
{
    int spriteId = _dataTile.spriteId;
      // Only the lookup tile changes; spriteId keeps the tapped tile's value for the fallbacks
      // below.
      if(TileMapData.IsMapTown(spriteId))
        _dataTile = MapModel.Instance.FindTileMapData(u, v);

    MapTileData _data = MapModel.Instance.GetMapTileData(_dataTile.GetPosInt,true);

    int num = MapUtils.UVToInt(u,v);

    List<PlayerMapFunc> funcs = new List<PlayerMapFunc>();

    // Data objects supply their own list; without data a configured resource point offers view and
    // collect, an empty point offers move, and any other tile gets an empty list.
    if (_data!=null)
    {
        funcs = _data.GetTileFuncList(u, v);
    }
    else if (TileMapData.IsConfigResPoint(spriteId))
    {
        funcs.Add(PlayerMapFunc.ChaKan);
        funcs.Add(PlayerMapFunc.CaiJi);
    }else if (TileMapData.IsNonePoint(spriteId))
    {
            funcs.Add(PlayerMapFunc.QianCheng);
    }
    return funcs;
}

public string GetMapTileFuncIcon(PlayerMapFunc type)
{
    return MapUtils.GetFuncIconName(type);
}

/// <summary>
/// True when the player has an army in the Formation queue whose original end position and state
/// match.
/// </summary>
public bool IsAarrisonDispatched(string target,FormationState state)
{
    return GetFirstMineArmyData(target.ToString(), state)!=null;
}

/// <summary>
/// 获取正在驻守这个点的驻守队的数据
/// </summary>
/// <param name="point"></param>
/// <param name="state"></param>
/// <returns></returns>
public MapArmyData GetFirstMineArmyData(string point, FormationState state)
{
    // Lists come back sorted by endTime ascending, so the first entry is the one that finishes
    // soonest; an empty result is null, not an empty list.
    List<MapArmyData> armyData = GetMineArmyData(point, state);
    if (armyData != null)
        return armyData[0];
    return null;
}

//获取目标点对应队伍引用
public List<MapArmyData> GetArmyData(string point, FormationState state)
{
    // Searches both the formation and other-army queues and keeps armies of any owner whose
    // original end position string and state match.
    var list = MSGQuequeManager.Inst.GetMSGQueueListByType(new List<MSGQueueType> { MSGQueueType.Formation, MSGQueueType.OtherArmyState });
    List<MapArmyData> data = new List<MapArmyData>();
    for (int i = 0; i < list.Count; i++)
    {
        MapArmyData armyData = list[i].Arg as MapArmyData;
        if (armyData.originalEndPosInt.ToString() == point && armyData.State == state )
        {
            data.Add(armyData);
        }
    }
    // Ascending by endTime, e.g. 300 before 500; when nothing matches the method returns null
    // rather than the empty list.
    data.Sort((data1, data2) => { return data1.endTime - data2.endTime; });
    if (data.Count > 0)
    {
        return data;
    }
    else
    {
        return null;
    }
}


//获取目标点自己的某状态队伍引用
public  List<MapArmyData> GetMineArmyData(string point, List<FormationState> state)
{
    // Same as above, but matches any state in the list and only the local player's armies.
    var list = MSGQuequeManager.Inst.GetMSGQueueListByType(new List<MSGQueueType> { MSGQueueType.Formation, MSGQueueType.OtherArmyState });
    List<MapArmyData> data = new List<MapArmyData>();
    for (int i = 0; i < list.Count; i++)
    {
        MapArmyData armyData = list[i].Arg as MapArmyData;
        if (armyData.originalEndPosInt.ToString() == point && state.Contains(armyData.State) && armyData.userUid == PlayerModel.Inst.Uid)
        {
            data.Add(armyData);
        }
    }
    data.Sort((data1, data2) => { return data1.endTime - data2.endTime; });
    if (data.Count > 0)
    {
        return data;
    }
    else
    {
        return null;
    }
}

public List<MapArmyData> GetMineArmyData(string point, FormationState state)
{
    // Searches only the formation queue, with one state and only the local player's armies.
    List<MSGQueueItemData> list = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Formation);
    List<MapArmyData> data = new List<MapArmyData>();
    for (int i = 0; i < list.Count; i++)
    {
        MapArmyData armyData = list[i].Arg as MapArmyData;
        if (armyData.originalEndPosInt.ToString() == point&& armyData.State == state && armyData.userUid == PlayerModel.Inst.Uid)
        {
            data.Add(armyData);
        }
    }
    data.Sort((data1, data2) => { return data1.endTime - data2.endTime; });
    if (data.Count > 0)
    {
        return data;
    }
    else
    {
        return null;
    }
}

public List<MapArmyData> GetArmyData(string point, FormationState[] state)
{
    // Searches only the formation queue, for armies of any owner in any of the given states.
    List<MSGQueueItemData> list = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Formation);
    List<MapArmyData> data = new List<MapArmyData>();
    for (int i = 0; i < list.Count; i++)
    {
        MapArmyData armyData = list[i].Arg as MapArmyData;
        if (armyData.originalEndPosInt.ToString() == point)
        {
            // An army is added once for each matching array entry, so a state listed twice adds it
            // twice.
            for (int j = 0; j < state.Length; j++)
            {
                if (state[j] == armyData.State)
                {
                    data.Add(armyData);
                }
            }
            
        }
    }
    data.Sort((data1, data2) => { return data1.endTime - data2.endTime; });
    if (data.Count > 0)
    {
        return data;
    }
    else
    {
        return null;
    }
}

/// <summary>
/// Same filter as GetMineArmyData with one state, but returns the army sids in endTime order.
/// </summary>
public List<int> GetMineArmyIds(string point, FormationState state)
{
    List<int> armyIds = new List<int>();
    List<MSGQueueItemData> queueItems = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Formation);
    List<MapArmyData> armies = new List<MapArmyData>();
    for (int i = 0; i < queueItems.Count; i++)
    {
        MapArmyData armyData = queueItems[i].Arg as MapArmyData;
        if (armyData.originalEndPosInt.ToString() == point && armyData.State == state && armyData.userUid == PlayerModel.Inst.Uid)
        {
            armies.Add(armyData);
        }
    }
    armies.Sort((data1, data2) => { return data1.endTime - data2.endTime; });
    if (armies.Count > 0)
    {
        for (int i = 0;i < armies.Count;i ++)
            armyIds.Add(armies[i].armySid);
    }
    // Unlike the list lookups this returns an empty list, never null, when nothing matches.
    return armyIds;
}

#region 状态相关  2050调整编辑锁定
/// <summary>
/// The language key uses the enum's numeric value, e.g. a value of 5 reads "Map_Func_Name_5".
/// </summary>
public string GetFuncNameWithType(PlayerMapFunc type)
{
    string typeName = ((int)type).ToString();
    return Lang.get("Map_Func_Name_" + typeName);
}
#endregion

/// <summary>
/// Tells whether the tile menu currently belongs to the given position int.
/// </summary>
public bool IsOpenTileMapFuncMenu(int pos)
{
    int num = -1;
    if (lastSelectData is TileMapData45R)
    {
        TileMapData45R _data = lastSelectData as TileMapData45R;
        num = _data.GetPosInt;
        // A stored tile only counts while the menu is active in the hierarchy.
        if (!floatingFuncUI.gameObject.activeInHierarchy)
        {
            return false;
        }
    }
    else if (lastSelectData is int)
    {
        // Select-only mode matches by position alone, without checking visibility.
        num = (int)lastSelectData;
    }
    else
    {
        return false;
    }
    return num == pos;
}

/// <summary>
/// True only while an army is selected and it equals the given one.
/// </summary>
public bool IsOpenArmyFuncMenu(MapArmyData _data)
{
    if (!(lastSelectData is MapArmyData))
    {
        return false;
    }
    return lastSelectData.Equals(_data);
}

/// <summary>
/// True when any army in the march list equals the selected army.
/// </summary>
public bool IsOpenMarchDataFuncMent(MapMarchData _marchData)
{
    bool result = false;
    if (!(lastSelectData is MapArmyData))
    {
        return result;
    }
    for (int i = 0; i < _marchData.MarchList.Count; i++)
    {
        if (_marchData.MarchList[i].Equals(lastSelectData))
        {
            result = true;
        }
    }
    return result;
}

/// <summary>
/// Closes one menu, animated through HideUI or by deactivating it at once, and can clear the
/// selection.
/// </summary>
private void HideFuncMenu(FuncMenuController menu, bool needResetLast,bool showAnimation)
{
    if (menu == null)
    {
        return;
    }
    if (showAnimation)
    {
        menu.HideUI();
    }
    else
    {
        menu.gameObject.SetActive(false);
    }
    if (needResetLast)
    {
        lastSelectData = null;
    }
}

/// <summary>
/// Closes whichever menu the current selection belongs to; with nothing selected it returns without
/// closing the tip windows.
/// </summary>
public void HideFuncMenu(bool needResetLast = true, bool showAnimation = true)
{
    if (lastSelectData == null)
    {
        return;
    }
    if (lastSelectData is TileMapData45R || lastSelectData is int)
    {
        HideFuncMenu(floatingFuncUI, needResetLast,showAnimation);
    }
    else if (lastSelectData is MapArmyData)
    {
        HideFuncMenu(armyfloatingFuncUI, needResetLast,showAnimation);
    }
    // Clearing the selection also clears every building area effect, which is why ShowFuncMenu
    // creates its area only after hiding.
    if (needResetLast)
    {
        lastSelectData = null;
        MapEffectManage.Inst.ClearAllBuildingArea();
    }
    // The monster and resource info windows close together with the menu.
    CloseMapCommTipWindow();
}

public void CloseMapCommTipWindow()
{
    ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapMonsterInfoWindow);
    ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapResouresInfoWindow);
}

/// <summary>
/// Reports whether the army menu exists and is active in the hierarchy.
/// </summary>
public bool IsShieldDrag()
{
    return armyfloatingFuncUI != null && armyfloatingFuncUI.gameObject.activeInHierarchy;
}
}
}
