/*
 * Runs the world map screen: it builds the tile map view, keeps floating name labels and effects
 * in step with the tiles shown, and asks the server for map data around wherever the player stops
 * moving. The static helpers check coordinates and route jump, army-locate and city-move requests
 * through GotoMap. GotoMap either runs the action through FunctionGuide, runs it at once, or holds
 * it until the map loading screen closes. OnStart loads the button view and role view; when both
 * finish, the tile asset loads, mapView is created and its callbacks are wired. The map's init
 * callback then seeds town tiles, centres on the player's city and subscribes the remaining
 * events. Server replies flow through updateTileData coroutines, and the show/hide tile callbacks
 * create, pool and refresh labels keyed by packed UV position.
 */
using DG.Tweening;
using HonorFore.GUI.AorUI.Components;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;
using HonorFore.GUI.AorUI;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Config;
using HonorCore.Time;
using HonorCore.Enent;
using HonorFore.Game;
using HonorFore.Asset;
using UnityEngine.Events;
using HonorCore.Net.Erl;
using HonorFore.App;

namespace GameLib
{
    public class MapViewController : AorWindowBase
    {
        /// <summary>
        /// Returns false and shows a floating error for any coordinate outside 0..1000 inclusive.
        /// Otherwise it queues a MapLocateTo dispatch through GotoMap and returns true, so true
        /// means the request was queued, not that the view has already moved. _OnMapLocateTo reads
        /// the four dispatched arguments in the same order: u, v, jump type, callback.
        /// </summary>
        public static bool JumpMapPoint(int u, int v, MapJumpType _showType = MapJumpType.JustShowSelect, CallBack callback = null)
        {
            // A value equals its clamp only when it already lies in range. For example, u = 1001
            // clamps to 1000, the two differ, and the point is rejected; u = 1000 passes.
            if (u != Mathf.Clamp(u, 0, 1000) || v != Mathf.Clamp(v, 0, 1000))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Map_Point_Error"), 0.5f);
                return false;
            }
            GotoMap(() =>
            {
                AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.MapLocateTo, u, v, _showType, callback);
            });
            return true;
        }

        //传入是否有目标地点, 但不保证会跳转到
        public static bool CheckEnableJump(int u, int v)
        {
            if (u != Mathf.Clamp(u, 0, 999) || v != Mathf.Clamp(v, 0, 999))
            {
                return false;
            }
            return true;
        }
        //跳转到指定部队,mapViewController必须存在,否则会在mapLoading界面跳地点
        public static bool JumpMapArmy(MapArmyData _army)
        {
            if (!_army.IsMineArmy)
                return false;
            GotoMap(() =>
            {
                AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.LocationMineMapArmy, _army);
            });
            return true;
        }

        /// <summary>
        /// Chooses among three paths. On the map page with IsJumpFinish set, FunctionGuide receives
        /// the action. On the map page otherwise, the action runs immediately. Off the map page,
        /// the action is parked on SetLoadingMapClose and a map jump is started with no action of
        /// its own, so the action is not run twice.
        /// </summary>
        public static void GotoMap(CallBack action)
        {
            if (ShowWindowManager.Instance.CurrentStage == Def.eWindowType.MapViewPage)
            {
                if (SpecialWindowModel.Inst.IsJumpFinish)
                {
                    FunctionGuide.Instance.JumpFunction(action, SceneType.MapView);
                    return;
                }
                else
                {
                    if (action != null)
                        action();
                }
            }
            else
            {
                // When the map is not open yet, the action waits for the map loading screen to
                // close, which _OnMapInitComplete signals, so it runs once against a ready mapView.
                if (action != null)
                    Main.Inst.GlobalEvent.AddEvent(eNameUI.SetLoadingMapClose, (object[] c) => { action(); }, true);
                // The null action matters here: the real action is already subscribed above and
                // fires only when _OnMapInitComplete dispatches SetLoadingMapClose.
                FunctionGuide.Instance.JumpFunction(null, SceneType.MapView);
            }
        }

        Transform cacheTrans;
        Transform mNoHideTran;
        CanvasGroup mainView_HideNode;
        Transform mUpMoveNode;
        Transform _ineRoot;
        Transform _HorseRoot;
        RectTransform _cloudAndBirdRoot;
        Transform mAlphaBg;
        MapCompassView _compassView;
        LineManager _lineManager;
        AorUIManager _manager;
        MapTopUIPanel _topPanel;
        AorButton nearBtn;
        /// <summary>
        /// Stays null until the tile text asset has loaded in _InitLoadWindowFinish; most handlers
        /// below dereference it.
        /// </summary>
        public MapTileView mapView;
        CanvasGroup mPackBtnCanvas;
        Canvas roleViewCanvas;

        /// <summary>
        /// 左上角的主要功能View 包括升级,开战,背包等按钮
        /// </summary>
        Transform mMainButtonViewTran;
        /// <summary>
        /// Read-only access to the loaded button view; null until the TS_MainButtomView prefab
        /// callback runs.
        /// </summary>
        public MainButtomView MainButtonView { get { return mMainButtonView; } }
        MainButtomView mMainButtonView;
        MainLeftTopView mMainLeftTopView;

        /// <summary>
        /// The centre of the last finished map move. GetMapInfoTimer, _OnReconnect and
        /// updateTileData use it for server requests and for the nearby-town search.
        /// </summary>
        int _lastUpdateU;
        int _lastUpdateV;
        Transform _background;
        MapCityFightPanel _cityFightPanel;

        GameObject _objMarquee;
        GameObject _objHornInfo;

        int _pageCount = 1;

        /// <summary>
        /// Packed UV of the position last sent to the server, with -1 meaning nothing has been
        /// requested yet. That value selects the point request instead of the line request, and the
        /// first-load branch of _OnMoveMapEndPosition. OnDestroy resets it to -1.
        /// </summary>
        int _lastInfoPos = -1;
        /// <summary>
        /// Unpacks _lastInfoPos through its decimal string and converts it to a logic position.
        /// Move-end and locate handlers compare against it to tell whether the logic cell has
        /// actually changed.
        /// </summary>
        Vector2 _LastInfoLogicPos
        {
            get
            {
                Vector2 uv = MapUtils.StrToUV(_lastInfoPos.ToString());
                return MapUtils.GetLogicPos((int)uv.x, (int)uv.y);
            }
        }

        /// <summary>
        /// The main hide node's state as last shown or tweened, the pack button's matching state,
        /// and the user's pack toggle, in that order. The tweens compare requests against the first
        /// two.
        /// </summary>
        bool _isCurretnPackUIState = true;
        bool _isCurrentPackUIBtnState = true;
        bool _isPackUIState = true;
        /// <summary>
        /// The setter starts the fade only on a real change. While the value is false, the tween
        /// guard also refuses show requests from drag end, so a packed UI stays hidden.
        /// </summary>
        public bool IsPackUIState
        {
            get
            {
                return _isPackUIState;
            }
            set
            {
                if (value != _isPackUIState)
                {
                    _isPackUIState = value;
                    _ShowMainGameControllerTween(_isPackUIState);
                }
            }
        }
        /// <summary>
        /// Set false when the first server request for a position is scheduled, and true only after
        /// a reply has carried all three arrays: around, line and map_build. _OnMapLocateTo acts on
        /// a jump immediately only while it is true.
        /// </summary>
        public bool isInitTileDataFinish;
        static MapViewController m_Instance;
        /// <summary>
        /// Assigned at the end of OnAwake and cleared first thing in OnDestroy.
        /// </summary>
        public static MapViewController Instance { get { return m_Instance; } }
        Transform warningBG;
        GameObject _tempBG;
        AorRawImage _tempBGAorRawImage;
        int _windowCount = 0;
        Tweener _warnigBGSequence;
        /// <summary>
        /// The warning state last applied, so repeated CityWarningViewEffect events with the same
        /// flag return early.
        /// </summary>
        bool isInShowWarningBG;
        MapRightTopUIPanel _upRightPanel;
        Transform _resTitleViewParentNode;

        /// <summary>
        /// Resolves child nodes by fixed names. Transform.Find returns null for a missing child,
        /// and the chained GetComponent would then throw, so the prefab must contain every node
        /// named here.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();

            cacheTrans = transform;
            mNoHideTran = cacheTrans.Find("MainView_NoHide");
            mainView_HideNode = cacheTrans.Find("MainView_HideNode").GetComponent<CanvasGroup>();
            mUpMoveNode = cacheTrans.Find("MainView_HideNode/UpMoveNode").GetComponent<RectTransform>();
            //获取主要功能View--升级,开战的按钮组
            mMainLeftTopView = UIUtils.GetChild<MainLeftTopView>(mUpMoveNode, "LeftTopView");
            mAlphaBg = cacheTrans.Find("alphaBg");

            // TempBG starts hidden with an opaque white tint. OnUIOpened and OnUIClosed later show
            // it directly behind a window that uses the common backdrop.
            _tempBG = cacheTrans.Find("TempBG").gameObject;
            _tempBGAorRawImage = _tempBG.GetComponent<AorRawImage>();
            _tempBG.SetActive(false);
            _tempBGAorRawImage.color = new Color(1, 1, 1, 1.0f);

            nearBtn = mUpMoveNode.transform.Find("nearBtn").GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(nearBtn, OnClickNearBtn);

            _objMarquee = UIUtils.GetChild(cacheTrans, "MainGameMarquee").gameObject;
            _objMarquee.SetActive(true);
            _objHornInfo = UIUtils.GetChild(cacheTrans, "MainGameHornInfo").gameObject;
            _objHornInfo.SetActive(true);

            _manager = AppMain.Instance.GetManager<AorUIManager>();
            _compassView = mNoHideTran.Find("compass").GetComponent<MapCompassView>();
            _topPanel = mNoHideTran.Find("top").GetComponent<MapTopUIPanel>();

            _packUpBtn = UIUtils.GetChild<AorButton>(mUpMoveNode, "packUpBtn");
            mPackBtnCanvas = _packUpBtn.GetComponent<CanvasGroup>();
            _packUpShowIcon = _packUpBtn.transform.Find("Show").gameObject;
            _packUpHideIcon = _packUpBtn.transform.Find("Hide").gameObject;

            // checkMoveTime is taken from the state before the flip. Packing (state currently
            // true) sets it false, so the hide tween skips the movement-distance gate and hides at
            // once. Unpacking sets it true again for later drag-driven hides.
            UIUtils.JustAddOneButtonEvent(_packUpBtn, () =>
            {
                GameAudioManager.Inst.PlayAudioByID(113);
                checkMoveTime = !IsPackUIState;
                IsPackUIState = !IsPackUIState;

                _packUpShowIcon.SetActive(IsPackUIState);
                _packUpHideIcon.SetActive(!IsPackUIState);
            });

            // The setter does not touch the icons, so they are synced once here for the initial
            // state.
            _packUpShowIcon.SetActive(IsPackUIState);
            _packUpHideIcon.SetActive(!IsPackUIState);

            AorUIManager _uiManager = AppMain.Instance.GetManager<AorUIManager>();
            // Background is moved under the UI stage's parent as its first sibling, so it draws
            // behind the UI and no longer fades with mainView_HideNode. Because it leaves this
            // hierarchy, OnDestroy must destroy it explicitly.
            _background = mUpMoveNode.Find("Background");
            _background.SetParent(_uiManager.Stage.parent, false);
            _background.SetAsFirstSibling();
            // The background's own CanvasGroup is removed, so group alpha and raycast settings on
            // it no longer apply after the move.
            CanvasGroup _canvasGroup = _background.GetComponent<CanvasGroup>();
            if (_canvasGroup)
            {
                Destroy(_canvasGroup);
            }
            _upRightPanel = UIUtils.GetChild<MapRightTopUIPanel>(mUpMoveNode, "RightTopView");
            _cityFightPanel = UIUtils.GetChild<MapCityFightPanel>(mUpMoveNode, "MapCityState");
            warningBG = cacheTrans.Find("WaringBG");

            mTileObj = cacheTrans.Find("MapTileItem").gameObject;

            // Labels in use, keyed by packed UV int, and a pool of released handlers that
            // SetFloatingUI reuses before loading a new prefab.
            _floatingUI = new Dictionary<int, FloatingItemHandler>(8);
            _floatingUIPool = new List<FloatingItemHandler>();

            // Only these three events are subscribed at awake. The rest wait for OnAddEvent after
            // map init. OnRemoveEvent removes all of them.
            Main.Inst.GlobalEvent.AddEvent(eNameUI.CityPositionMove, OnCityMoveClick);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.MapLocateTo, _OnMapLocateTo);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.LoadingComplete, OnCompeletGuide);
            m_Instance = this;
        }

        protected override void OnStart()
        {
            base.OnStart();
            
            // _InitLoadWindowFinish is registered as the combiner's completion call. Each loader
            // finishes its handle on every branch, including a failed load or a destroyed window,
            // so neither load can leave the combiner waiting.
            AsyncCombiner ac = new AsyncCombiner();
            ac.AddCompletionCall(_InitLoadWindowFinish);
            _InitLoadMainButtonView(ac.CreateAsyncHandle());
            _InitLoadMainRoleView(ac.CreateAsyncHandle());
        }

        private void _InitLoadMainButtonView(AsyncCombiner.AsyncHandle mainButtonViewHandle)
        {
            ResourceTool.CreatObj("TSUprefabs/TS_MainButtomView/TS_MainButtomView", delegate (GameObject go)
            {
                // A destroyed window compares equal to null under Unity's object equality. In that
                // case the handle is still finished and the fresh clone is destroyed, so no orphan
                // stays in the scene.
                if (this == null || go == null)
                {
                    mainButtonViewHandle.Finish();
                    if(go != null)
                        Destroy(go);
                    return;
                }
                mMainButtonViewTran = go.transform;
                RectTransform rect = go.GetComponent<RectTransform>();
                // Fixed inset offsets for the button view inside its parent.
                rect.offsetMin = new Vector2(411, 0);
                rect.offsetMax = new Vector2(0, -534);
                mMainButtonViewTran.SetParent(mainView_HideNode.transform, false);
                mMainButtonViewTran.localScale = Vector3.one;
                // Places the button view at child index 2 of the hide node, which fixes its draw
                // order among the node's children.
                mMainButtonViewTran.SetSiblingIndex(2);
                mMainButtonView = mMainButtonViewTran.GetComponent<MainButtomView>();
                // Hands the button view a delegate that reports whether the compass is showing.
                mMainButtonView.MyCityIsOutView = _MyCityIsOutView;
                mainButtonViewHandle.Finish();
            });
        }

        private void _InitLoadMainRoleView(AsyncCombiner.AsyncHandle roleViewHandle)
        {
            // The res-title prefab loads only after the role view exists, because it is parented
            // under the role view's ResTitleNode. The shared handle is finished once, either in
            // the inner callback or on an early exit.
            ResourceTool.CreatObj("CommRes/Common/RoleView", delegate (GameObject go)
            {
                if (this == null || go == null)
                {
                    roleViewHandle.Finish();
                    if (go != null)
                        Destroy(go);
                    return;
                }
                roleViewCanvas = go.GetComponent<Canvas>();
                Transform tempTran = go.transform;
                tempTran.SetParent(mainView_HideNode.transform, false);
                tempTran.localPosition = Vector3.zero;
                tempTran.SetAsFirstSibling();
                _resTitleViewParentNode = tempTran.Find("ResTitleNode");
                ResourceTool.CreatObj("CommRes/Common/ResTitleView", delegate (GameObject obj)
                {
                    if (this == null || go == null)
                    {
                        roleViewHandle.Finish();
                        if (go != null)
                            Destroy(go);
                        return;
                    }
                    obj.transform.SetParent(_resTitleViewParentNode, false);
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = Vector3.zero;
                    // Stores the title view in a static field, so it is reachable from
                    // HarvestAninationUnit outside this window.
                    HarvestAninationUnit.mResTitleView = obj.GetComponent<ResTitleView>();
                    roleViewHandle.Finish();
                });
            });
        }

        /// <summary>
        /// Loads the tile text asset at the base URL with a suffix appended, then creates mapView
        /// from the MapModel info and the tile text. After that it wires every map callback and
        /// initializes the compass, lines, cloud root and right panel. _InitLineManage must follow
        /// the mapView creation because it reparents the line root under mapView.LineRoot.
        /// </summary>
        private void _InitLoadWindowFinish()
        {
            string url = "TileDataRes/TileData/TileDataAsset";
            _LoadTextAsset(url + "-t2i", (tileAsset) =>
            {
                mapView = TileMap2DView45R.CreateTileMap2DView45R<MapTileView>(MapModel.Instance.MapInfoData, tileAsset.text, mTileObj);
                mapView.isAwaked = true;
                mapView.Initialization(_background.gameObject);
                mapView.transform.localPosition = new Vector3(1000, 0);
                mapView.OnMoveCallBack = _OnMoveMapPosition;
                mapView.OnInitOkCallBack = _OnMapInitComplete;
                mapView.OnMoveEndCallBack = _OnMoveMapEndPosition;
                mapView.OnShowTileCallBack = _OnMapShowTile;
                mapView.OnHideTileCallBack = _OnMapHideTile;
                mapView.OnClickTileCallBack = _OnClickTile;
                mapView.OnScaleCallBack = _OnScaleTileMap;
                mapView.OnDragCallBack = _OnMapDragPosition;
                mapView.OnMoveTweenEndCallBack = _OnMapDragEndPosition;
                mapView.ScaleTypeChangeCall = _OnMapScaleTypeChange;
                // Dragging is gated by the menu manager's IsShieldDrag delegate.
                mapView.mDragMoveComponent.mEnableDragFunc = MapFuncMenuManage.Inst.IsShieldDrag;

                _compassView.Initialization(mapView);
                _InitLineManage();
                _InitCloudAndBird(mapView.effectCamera2);
                _upRightPanel.Initialization(mapView, this);
            });
        }

        /// <summary>
        /// The `as` cast delivers null for a loaded object that is not a TextAsset.
        /// </summary>
        private void _LoadTextAsset(string url, CallBack<TextAsset> call)
        {
            AorLoadObj(url, (obj) =>
            {
                call(obj as TextAsset);
            });
        }

        /// <summary>
        /// Starts the per-frame loop that drives LineManager.update while _lineManager is set.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            StartCoroutine(iEUpdate());
        }

        /// <summary>
        /// Reports true while the compass object is active.
        /// </summary>
        private bool _MyCityIsOutView()
        {
            return _compassView != null && _compassView.gameObject.activeSelf;
        }

        private void OnClickNearBtn()
        {
            NearMapInfoModel.Inst.OpenPanel(this.mapView);
        }

        /// <summary>
        /// Runs once the map view reports ready. It sets up effect points and the function menu,
        /// seeds town tiles and centres on the player's city without selecting it. Then it
        /// subscribes the gameplay events, initializes the top panel and optionally places the
        /// guide monster before closing the loading screens.
        /// </summary>
        private void _OnMapInitComplete()
        {
            SDKHandler.inst.SendBIStep(eBIStep.LoadingToMapViewSuccess);
            MapEffectManage.Inst.InitEffectGroupPiont(mapView);
            MapFuncMenuManage.Inst.Init(this.mapView);
            //初始化城镇数据
            InitTownTownData();
            // MapJumpType.None moves to the city without opening a menu or selection.
            JumpMapPoint(MapModel.Instance.MyCityPosX, MapModel.Instance.MyCityPosY, MapJumpType.None);
            OnAddEvent();
            _topPanel.Initialization(this.mapView);

            if (TriggerGuideModel.Instance.IsMonsterGuide)
            {
                InitDummyFightMonster();
            }

            // OnAddEvent has already run, so actions held by GotoMap that fire on this event find
            // their handlers registered.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingMapClose);

            SDKHandler.inst.SendBIStep(eBIStep.MapViewInitSuccess);
            MapEffectManage.Inst.RefreshTownTowerEffect();
            _manager.ShowUIBackLayer(true);
            // The hide node again follows parent group settings. The pack button ignores parent
            // groups, so it stays visible and clickable when the hide node fades to 0;
            // _ShowPackupBtnTween fades it separately.
            UIUtils.SetCanvasGroupIgnoreParentGroups(mainView_HideNode.transform, false);
            mPackBtnCanvas.ignoreParentGroups = true;

            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompleteClose);
        }

        /// <summary>
        /// Unsubscribes itself on the first call, so the guide check is dispatched at most once per
        /// controller.
        /// </summary>
        void OnCompeletGuide(params object[] args)
        {
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.LoadingComplete, OnCompeletGuide);
            if (Main.Inst.IsShowTeach)
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.GuideViewCheckExcute);
        }

        /// <summary>
        /// Places a role tile for the player's city at their own position and forces its label past
        /// the DummyMap skip. It then picks the nearest empty point to the city, stores it as
        /// DummyMonsterPoint, and fills that point with a fixed sprite id and config id.
        /// </summary>
        public void InitDummyFightMonster()
        {
            MapTileRoleData tileData = new MapTileRoleData();
            tileData.u = MapModel.Instance.MyCityPosX;
            tileData.v = MapModel.Instance.MyCityPosY;
            tileData.OtherplayerInfo = PlayerModel.Inst.GetPlayerInfoData();
            tileData.spriteId = TileMapData.GetIdForCityLv(tileData.OtherplayerInfo.cityLv);

            MapModel.Instance.UpdateTileDataMap(tileData);
            // A single MapTileData resolves to the single-tile overload, which redraws the sprite
            // directly without starting the batch coroutine.
            this.updateTileData(tileData);

            SetFloatingUI(tileData.u, tileData.v, tileData.spriteId, true);

            MapModel.Instance.DummyMonsterPoint = MapModel.Instance.FindMyCityNearNone();

            Vector2 uv = MapModel.Instance.DummyMonsterPoint;

            MapModel.Instance.UpdateTileDataMap(MapTileData.Create((int)uv.x, (int)uv.y, 100, 550001));
            mapView.UpdateTileData(100, (int)uv.x, (int)uv.y);
            SetFloatingUI((int)uv.x, (int)uv.y, 100, true);
        }

        /// <summary>
        /// Builds a scripted scene at fixed coordinates: a city tile, four towers, and the
        /// configured friendly marches. It also hides the role view and pack button and makes both
        /// UI roots fully transparent through added CanvasGroups. Requires roleViewCanvas,
        /// _packUpBtn and mMainButtonView to exist already.
        /// </summary>
        public void InitDummyMapData()
        {
            MapTileRoleData tileData = new MapTileRoleData();
            tileData.u = 631;
            tileData.v = 421;
            tileData.OtherplayerInfo = PlayerModel.Inst.GetPlayerInfoData();
            tileData.OtherplayerInfo.cityLv = 1;
            tileData.OtherplayerInfo = new OtherPlayerInfoData();
            tileData.OtherplayerInfo.uid = "1000";
            tileData.spriteId = TileMapData.GetIdForCityLv(tileData.OtherplayerInfo.cityLv);

            MapModel.Instance.UpdateTileDataMap(tileData);
            mapView.ChangeCameraOrthographicSize(5.0f);
            this.updateTileData(tileData);

            // The four towers sit at the corners of a rectangle from (498,496) to (503,501), and
            // each is linked to the town at (499,500).
            InitTowerBuild(498, 496);
            InitTowerBuild(503, 496);
            InitTowerBuild(503, 501);
            InitTowerBuild(498, 501);

            InitFightLine(499, 500);

            // Clears any pending jump, so the next UpdateTileThing pass selects no tile.
            _showTileSelectType = MapJumpType.None;

            roleViewCanvas.gameObject.SetActive(false);
            _packUpBtn.gameObject.SetActive(false);

            mNoHideTran.gameObject.AddComponent<CanvasGroup>().alpha = 0.0f;
            mUpMoveNode.gameObject.AddComponent<CanvasGroup>().alpha = 0.0f;

            mMainButtonView.SetGuideBtn();
        }

        /// <summary>
        /// Creates a building tile with fixed ids and raises the show-tile callback directly. It
        /// then reads the stored data back as MapTileBuildingData, sets full HP, idle state and the
        /// parent town, and stores and redraws it. The `as` cast yields null if the model does not
        /// hold building data for this sprite.
        /// </summary>
        private void InitTowerBuild(int u, int v)
        {
            MapModel.Instance.UpdateTileDataMap(MapTileData.Create(u, v, 112, 40002));
            mapView.OnShowTileCallBack(u, v, 112);
            int pos = MapUtils.UVToInt(u, v);
            MapTileData _tileData = MapModel.Instance.GetMapTileData(pos);
            MapTileBuildingData tileBuildingData = _tileData as MapTileBuildingData;
            tileBuildingData.CurServerHP = tileBuildingData.GetCurMaxHP();
            tileBuildingData.BuildingServceState = MapBuildingState.Idle;
            tileBuildingData.spriteId = 112;
            tileBuildingData.ParentTownUVPos = MapUtils.UVToInt(499, 500);
            MapModel.Instance.UpdateTileDataMap(tileBuildingData);
            this.updateTileData(tileBuildingData);
        }

        /// <summary>
        /// Creates one friendly marching army per DummyMapFightConfig row, all heading to (u,v).
        /// Each start point sits len away at the given angle. For example, len 10 at 90 degrees
        /// gives an integer offset of (0,10), so the start is (u, v+10).
        /// </summary>
        private void InitFightLine(int u, int v)
        {
            long[] sids = ConfigManager.Instance.GetConfigSidDic<DummyMapFightConfig>();
            for (int i = 0; i < sids.Length; i++)
            {
                DummyMapFightConfig config = ConfigManager.Instance.GetConfigFromDic<DummyMapFightConfig>(sids[i]);
                MapArmyData tileData = InitDummyMapArmyData(u, v);
                tileData.startPos = new Vector2(tileData.endPos.x + (int)(config.len * Mathf.Cos(config.angle * Mathf.Deg2Rad)),
                    tileData.endPos.y + (int)(config.len * Mathf.Sin(config.angle * Mathf.Deg2Rad)));
                // Gives each army a distinct uid of the base plus the row index, for example 1000,
                // 1001, 1002.
                tileData.userUid = (StringUtils.ToInt(tileData.userUid) + i).ToString();
                tileData.armyAttribute = ArmyAtrr.Fri;
                //以速度为标准的时间
                int timeLen = (int)(tileData.MoveDistance / tileData.BaseSpeed);

                //修改时间转向gm指令的时间
                int offTime = (int)(timeLen * config.value * 0.01f);
                tileData.startTime -= offTime;

                tileData.endTime = tileData.startTime + timeLen;

                MapModel.Instance.UpdataMapArmyData(tileData);
                LineManager.Inst.UpMapMarchData(tileData);
            }

            // Redraws a line for every march LineManager now holds, including the ones just added.
            UpdateMapMarchLineData();
        }

        /// <summary>
        /// A marching army that starts now and ends at (u,v), with its speed read from the global
        /// FormationBaseSpeed definition.
        /// </summary>
        private MapArmyData InitDummyMapArmyData(int u, int v)
        {
            MapArmyData tileData = new MapArmyData();
            tileData.userUid = "1000";
            tileData.ServerState = FormationServerState.March;
            tileData.startTime = TimeKit.GetSecondTime();
            tileData.endPos = new Vector2(u, v);
            tileData.originalEndPos = new Vector2(u, v);
            tileData.UseSpeedItemCount = 0;
            tileData.TeamUID = "0";
            tileData.endPosInfo = 4;
            tileData.endPosype = MapInfoType.mapcity;
            tileData.endPosInfo = 35011;

            tileData.BaseSpeed = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.FormationBaseSpeed));
            return tileData;
        }

        /// <summary>
        /// Creates a town tile for every MapAreaTownConfig row and copies in the owning alliance
        /// uid and short name from MapTownModel. Every config id therefore needs a town entry
        /// there, since the result is dereferenced. Birds and shadows are shown after all towns are
        /// placed.
        /// </summary>
        private void InitTownTownData()
        {
            long[] sids = ConfigManager.Instance.GetConfigSidDic<MapAreaTownConfig>();
            for (int i = 0; i < sids.Length; i++)
            {
                MapAreaTownConfig mapAreaTownConfig = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(sids[i]);
                MiniMapTownData _townModel = MapTownModel.Instance.GetTownData(mapAreaTownConfig.id);
                MapTileTownData _tileData = new MapTileTownData(mapAreaTownConfig);
                _tileData.interiorDefenceData.armyGroupUid = _townModel.SociatyUid;
                _tileData.interiorDefenceData.armGroupSimpleName = _townModel.SociatyName;
                MapModel.Instance.UpdateTileDataMap(_tileData);
                this.updateTileData(_tileData);
            }
            MapEffectManage.Inst.showBrid();
            MapEffectManage.Inst.ShowShadow();
        }

        /// <summary>
        /// Each subscription here has a matching removal in OnRemoveEvent. Reconnect goes to
        /// ConnectManager's own event bus instead of the global one.
        /// </summary>
        private void OnAddEvent()
        {
            Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueDel, OnQueueDel);
            Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, OnQueueChange);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.UpdateArmyLine, UpdateMapMarchLineData);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.UpdateMapPoint, this.HanderServerUpdateMapTileData);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.LocationMineMapArmy, _LocationMapArmy);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.MarkTaskMonster, ShowTaskMonster);
            Main.Inst.GlobalEvent.AddEvent(eName.MapFightResult, _ShowMapFightEffect);
            Main.Inst.GlobalEvent.AddEvent(GameEvent.SG_OnUIOpened, OnUIOpened);
            Main.Inst.GlobalEvent.AddEvent(GameEvent.SG_OnUIClosed, OnUIClosed);
            Main.Inst.GlobalEvent.AddEvent(TaskChangeEvent.RefreshView, OnTaskChange);
            Main.Inst.GlobalEvent.AddEvent(eName.SociatyMemberUpdate, _RefreshMapThingsShowWithSiciaty);
            Main.Inst.GlobalEvent.AddEvent(eName.SociatyJoinSuccessfully, _RefreshMapThingsShowWithSiciaty);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshMapFloatingInfo, RefreshAllFloatingUI);
            Main.Inst.GlobalEvent.AddEvent(eName.CityExlie, OnCityExlie);
            Main.Inst.GlobalEvent.AddEvent(eName.OnCityLvUp, _OnCityLvUp);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.CityWarningViewEffect, _OnCityWarningViewEffect);
            Main.Inst.GlobalEvent.AddEvent(eName.OnDayAndNightChange, _OnDayAndNightChange);
            ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.Reconnect, _OnReconnect);
        }
        /// <summary>
        /// args[0] is the opened window's name. Only Window or StageWindow types matter, and only
        /// while the map page is the current stage. Enum GetHashCode yields the underlying int, so
        /// these compare config ints with enum values. A full-screen or hide-all window hides the
        /// map and TempBG. Otherwise the head window on the map page's stack decides: a common
        /// backdrop shows TempBG beneath it, another backdrop hides the map without TempBG, and no
        /// such window shows the map.
        /// </summary>
        private void OnUIOpened(params object[] args)
        {
            string name = args[0] as string;
            StageConfig config = ShowWindowManager.Instance.GetStageConfig(name);
            if (config != null)
            {
                if (config.UIViewType == UIViewType.StageWindow.GetHashCode() || config.UIViewType == UIViewType.Window.GetHashCode())
                {
                    if (ShowWindowManager.Instance.CurrentStage == Def.eWindowType.MapViewPage)
                    {
                        if (config.UIViewType == UIViewType.StageWindow.GetHashCode() || config.HideType == UIHideType.HidePreAll.GetHashCode())
                        {
                            _ShowOther(false);
                            _tempBG.SetActive(false);
                            _tempBG.transform.SetSiblingIndex(0);
                        }
                        else
                        {
                            string p_name = Def.eWindowType.MapViewPage.ToString();
                            if (ShowWindowManager.Instance.StageAndWindowDic.ContainsKey(p_name))
                            {
                                Stack<WindowInfo> staskWindow = ShowWindowManager.Instance.StageAndWindowDic[p_name];
                                WindowInfo info = ShowWindowManager.Instance.GetHeadUseBackOrHidePreAllWindow(staskWindow);
                                if (info != null)
                                {
                                    if (info.config.UseBackType == Def.UseBackType.UseComm.GetHashCode())
                                    {
                                        // The common backdrop texture is loaded lazily, on the
                                        // first window that needs it.
                                        if (null == _tempBGAorRawImage.texture)
                                        {
                                            _tempBGAorRawImage.LoadImage("Texture/CommonBg/bg_Common_1");
                                        }
                                        _ShowOther(false);
                                        _tempBG.SetActive(true);
                                        if (info.go != null)
                                        {
                                            // One index below the window, so TempBG draws directly
                                            // beneath it.
                                            _tempBG.transform.SetSiblingIndex(info.go.transform.GetSiblingIndex() - 1);
                                        }
                                    }
                                    else
                                    {
                                        _ShowOther(false);
                                        _tempBG.SetActive(false);
                                        _tempBG.transform.SetSiblingIndex(0);
                                    }
                                }
                                else
                                {
                                    _ShowOther(true);
                                    _tempBG.SetActive(false);
                                    _tempBG.transform.SetSiblingIndex(0);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Re-evaluates the window left on top after a close, using the same stack lookup as
        /// OnUIOpened. A HideType of 1 hides the map without TempBG; otherwise TempBG is shown
        /// beneath the remaining window. When no window qualifies, the map is shown again.
        /// </summary>
        private void OnUIClosed(params object[] args)
        {
            string name = args[0] as string;
            StageConfig config = ShowWindowManager.Instance.GetStageConfig(name);
            if (config != null)
            {
                if (config.UIViewType == UIViewType.StageWindow.GetHashCode() || config.UIViewType == UIViewType.Window.GetHashCode())
                {
                    if (ShowWindowManager.Instance.CurrentStage == Def.eWindowType.MapViewPage)
                    {
                        string p_name = Def.eWindowType.MapViewPage.ToString();
                        if (ShowWindowManager.Instance.StageAndWindowDic.ContainsKey(p_name))
                        {
                            Stack<WindowInfo> staskWindow = ShowWindowManager.Instance.StageAndWindowDic[p_name];
                            WindowInfo info = ShowWindowManager.Instance.GetHeadUseBackOrHidePreAllWindow(staskWindow);
                            if (info != null)
                            {
                                if (info.config.HideType == 1)
                                {
                                    _ShowOther(false);
                                    _tempBG.SetActive(false);
                                    _tempBG.transform.SetSiblingIndex(0);
                                }
                                else
                                {
                                    _ShowOther(false);
                                    _tempBG.SetActive(true);
                                    if (info.go != null)
                                    {
                                        int _curChullIndex = info.go.transform.GetSiblingIndex();
                                        // The target index depends on which side TempBG starts
                                        // from, so it lands directly under the window either way.
                                        // For example, with the window at 5 and TempBG at 7, index
                                        // 5 pushes the window to 6. With TempBG at 2, removing it
                                        // shifts the window to 4, so index 4 puts TempBG just
                                        // below it.
                                        _tempBG.transform.SetSiblingIndex((_tempBG.transform.GetSiblingIndex() > _curChullIndex) ? _curChullIndex : _curChullIndex - 1);
                                    }
                                }
                            }
                            else
                            {
                                _ShowOther(true);
                                _tempBG.SetActive(false);
                                _tempBG.transform.SetSiblingIndex(0);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Toggles the map chrome together with the map cameras. Hiding sets depth-only clearing
        /// and zero culling masks, so nothing of the map renders behind opaque windows; showing
        /// restores them. mNoHideTran, nearBtn and mAlphaBg are not null-checked and come from
        /// OnAwake.
        /// </summary>
        private void _ShowOther(bool isShow)
        {
            _manager.ShowUIBackLayer(isShow);
            if (null != this)
            {
                if (null != mMainButtonView)
                    mMainButtonView.ShowView(isShow);
                if (null != roleViewCanvas)
                    roleViewCanvas.enabled = isShow;
                if (null != mUpMoveNode)
                    mUpMoveNode.gameObject.SetActive(isShow);
                if (null != _objMarquee)
                    _objMarquee.gameObject.SetActive(isShow);
                if (null != _objHornInfo)
                    _objHornInfo.gameObject.SetActive(isShow);

                mNoHideTran.gameObject.SetActive(isShow);
                nearBtn.gameObject.SetActive(isShow);
                mAlphaBg.gameObject.SetActive(isShow);
                if (isShow)
                {
                    if (mapView != null)
                    {
                        mapView.viewCamera.clearFlags = CameraClearFlags.Skybox;
                        //3D Object Layer 临时这样对应！
                        int mask = 1 << LayerMask.NameToLayer("mapEffect");
                        mapView.viewCamera.cullingMask = ~mask;
                        mapView.effectCamera.cullingMask = mask;
                        mapView.effectCamera2.cullingMask = mask;
                    }
                    _background.gameObject.SetActive(true);
                }
                else
                {
                    if (mapView != null)
                    {
                        mapView.viewCamera.clearFlags = CameraClearFlags.Depth;
                        mapView.viewCamera.cullingMask = 0;
                        mapView.effectCamera.cullingMask = 0;
                        mapView.effectCamera2.cullingMask = 0;
                    }
                    _background.gameObject.SetActive(false);
                    // Hiding the map also closes any open tile function menu.
                    MapFuncMenuManage.Inst.HideFuncMenu(true, false);
                }
            }
        }
        /// <summary>
        /// Window show/hide from the window framework maps straight onto the same chrome and camera
        /// toggle.
        /// </summary>
        public override void ShowActive(bool isShow)
        {
            _ShowOther(isShow);
        }

        /// <summary>
        /// Recolours tiles, background, monsters, birds, clouds and lines. Night lights are rebuilt
        /// for every stored tile at night and all cleared by day.
        /// </summary>
        private void _OnDayAndNightChange(params object[] args)
        {
            mapView.UpdateAllLiveTileColorWithDayAndNight();
            mapView.UpdateBackgroundColorWithDayDandNight();
            MapEffectManage.Inst.UpdateMonsterColorWithDayAndNight();
            MapEffectManage.Inst.UpdateBirdAndCloudColorWithDayAndNight();
            MapEffectManage.Inst.RefreshAllLines();
            if (MapModel.Instance.IsNightMap)
            {
                List<MapTileData> mapLs = MapModel.Instance.GetAllTileDataMap();
                for (int num = 0; num < mapLs.Count; num++)
                {
                    MapEffectManage.Inst.CreateNightLight(mapLs[num]);
                }
            }
            else
            {
                MapEffectManage.Inst.ClearAllNightLight();
            }
        }
        GameObject mEffectObj;

        /// <summary>
        /// args[0] is the show flag; only changes are applied. The effect is created on the first
        /// show only. Later shows and hides work by toggling warningBG, which holds the effect as a
        /// child.
        /// </summary>
        private void _OnCityWarningViewEffect(object[] args)
        {
            bool isShow = (bool)args[0];
            if (isInShowWarningBG == isShow)
                return;
            isInShowWarningBG = isShow;
            warningBG.gameObject.SetActive(isShow);
            if (mEffectObj == null & isShow)
                GameUtils.CreateContinueEffect("Effect/uiEffect/Zhuchangjing_lingdibeigongji_Effect/Zhuchangjing_lingdibeigongji_Effect", warningBG, (obj) =>
                {
                    // Destroys the late-arriving effect when the window is already gone, and
                    // replaces any earlier instance, so at most one effect object is kept.
                    if (this == null || base.gameObject == null)
                    {
                        Destroy(obj);
                        return;
                    }
                    if (mEffectObj != null)
                        Destroy(mEffectObj);
                    mEffectObj = obj;
                    Transform quad = mEffectObj.transform.Find("Quad");
                    // Scales the effect quad to the screen size converted into UI anchored units,
                    // so it covers the whole view.
                    quad.localScale = Main.Inst.GetManager<AorUIManager>().ScreenPosToUIAnchoredPos(new Vector2(Screen.width, Screen.height));
                });
        }

        /// <summary>
        /// Only flags the exile window for later display through SpecialWindowModel.
        /// </summary>
        public void OnCityExlie(params object[] args)
        {
            SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.CITYEXLIE, true);
        }

        /// <summary>
        /// 城镇升级刷新显示
        /// </summary>
        /// <param name="args"></param>
        private void _OnCityLvUp(params object[] args)
        {
            MiniMapTownData townModel = args[2] as MiniMapTownData;
            if (_floatingUI.ContainsKey(townModel.config.TownPosInt))
            {
                SetFloatingUI(townModel.config.UVCoord[0], townModel.config.UVCoord[1], townModel.config.mapShowType, false);
            }
        }

        /// <summary>
        /// args[0] is a packed position int and args[1] a MapInfoType. A monster fight effect plays
        /// at that point, and when it finishes, a role-specific or generic follow-up effect plays.
        /// The mapView check lets the callback exit quietly if the map has been torn down.
        /// </summary>
        private void _ShowMapFightEffect(params object[] args)
        {
            int infoStr = (int)args[0];
            MapInfoType type = (MapInfoType)args[1];
            Vector2 vpoint = MapUtils.StrToUV(infoStr.ToString());

            MapTileData tileData = MapModel.Instance.GetMapTileData(infoStr);

            MapEffectManage.Inst.CreateFightEffect_Monster((int)vpoint.x, (int)vpoint.y, 2f, () =>
            {
                if (mapView == null)
                    return;
                if (type == MapInfoType.role_show)
                {
                    MapEffectManage.Inst.CreateFightEffect2((int)vpoint.x, (int)vpoint.y, 2f);
                }
                else
                {
                    MapEffectManage.Inst.CreateFightEffect1((int)vpoint.x, (int)vpoint.y, 2f);
                }
            });
        }

        /// <summary>
        /// Skipped on the dummy map and before a player uid exists. Otherwise the stored map data
        /// is cleared and map info is requested around the last move position, passing the nearby
        /// town's InfoSid or 0. The reply goes through HanderServerUpdateTileData.
        /// </summary>
        private void _OnReconnect(object arg)
        {
            if (MapModel.Instance.DummyMap || PlayerModel.Inst.Uid == null)
                return;

            MapModel.Instance.ClearDataForReconnect(mapView);
            CallBack<CallBack> _CGetMapInfo = (CallBack _CallBack) =>
            {
                MapTileTownData _townData = SearchTwonWithNowPos(_lastUpdateU, _lastUpdateV, 2);
                int pos = MapUtils.UVToInt(_lastUpdateU, _lastUpdateV);
                GameNetBase.getNet<MapNet>().GetMapInfoWithPiont(pos.ToString(), _townData == null ? 0 : _townData.InfoSid, (obj) =>
                {
                    HanderServerUpdateTileData(obj);
                    if (_CallBack != null)
                        _CallBack();
                });
            };
            _CGetMapInfo(null);
        }
        /// <summary>
        /// checkMoveTime enables the distance gate on hide. hideMoveTime is the distance in logic
        /// units the map must move before a hide proceeds. lastMoveVec is the anchor that distance
        /// is measured from, with zero meaning unset.
        /// </summary>
        bool checkMoveTime = true;
        float hideMoveTime = 10f;
        Vector2 lastMoveVec;

        /// <summary>
        /// A hide request while shown records the current logic position as an anchor and proceeds
        /// only once the map has moved at least hideMoveTime from it. For example, from anchor
        /// (100,100), (106,107) is about 9.2 away and stays shown, while (106,108) is exactly 10
        /// and hides. A genuine change then fades over 0.5 s to show or 1 s to hide.
        /// </summary>
        private void _ShowMainGameControllerTween(bool _state)
        {
            if (_isCurretnPackUIState && !_state && checkMoveTime)
            {
                if (lastMoveVec == Vector2.zero)
                {
                    lastMoveVec = this.mapView.logicIndexVec;
                }
                if (Vector2.Distance(lastMoveVec, this.mapView.logicIndexVec) < hideMoveTime)
                {
                    return;
                }
            }

            // A show request clears the anchor, so the next drag measures its distance from a
            // fresh start.
            if (lastMoveVec != Vector2.zero & _state && _isCurretnPackUIState)
            {
                lastMoveVec = Vector2.zero;
            }
            // Returns on a repeated state, while the user has packed the UI and a show is asked
            // for, or while a fade is running. During a fade the request is kept in _isNextUIState
            // and replayed when the fade completes.
            if (this == null || _isCurretnPackUIState == _state || _isSwitchUIState || (!IsPackUIState & _state))//过滤重复或者切换过度 或者强制关闭了主界面控制
            {
                if (_isSwitchUIState)
                    _isNextUIState = _state;
                return;
            }

            _isSwitchUIState = true;
            _isCurretnPackUIState = _state;

            // Effect objects are turned off as soon as hiding starts, but only re-enabled after
            // the show fade completes.
            if (!_state && mMainButtonView != null)
            {
                if (mMainButtonView.TaskHint.EffectObj != null)
                {
                    mMainButtonView.TaskHint.EffectObj.SetActive(_state);
                }
                mMainButtonView.GuildBtnEffect.gameObject.SetActive(_state);
                mMainLeftTopView.AwardEffectRoot.gameObject.SetActive(_state);
            }

            mainView_HideNode.DOFade((_state) ? 1 : 0, _state ? 0.5f : 1f).OnComplete(() =>
            {
                _isSwitchUIState = false;
                //开
                if (_state)
                {
                    if (mMainButtonView != null)
                    {
                        if (mMainButtonView.TaskHint.EffectObj != null)
                        {
                            mMainButtonView.TaskHint.EffectObj.SetActive(_state);
                        }
                        mMainButtonView.GuildBtnEffect.gameObject.SetActive(_state);
                        mMainLeftTopView.AwardEffectRoot.gameObject.SetActive(_state);
                    }
                    lastMoveVec = Vector2.zero;
                }

                if (_isCurretnPackUIState != _isNextUIState)//切换过度中改变状态
                    _ShowMainGameControllerTween(_isNextUIState);
            });
            // Raycast blocking switches immediately, so the node stops taking input at the start
            // of a hide fade.
            mainView_HideNode.blocksRaycasts = _state;
        }

        /// <summary>
        /// Applies the same distance gate and replay logic to the pack button, with its own state
        /// and in-progress flags. It ignores IsPackUIState, so the button comes back after a drag
        /// even when the UI is packed. It shares _isNextUIState with the main tween.
        /// </summary>
        private void _ShowPackupBtnTween(bool _state)
        {
            if (_isCurretnPackUIState && !_state && checkMoveTime)
            {
                if (lastMoveVec == Vector2.zero)
                {
                    lastMoveVec = this.mapView.logicIndexVec;
                }
                if (Vector2.Distance(lastMoveVec, this.mapView.logicIndexVec) < hideMoveTime)
                {
                    return;
                }
            }

            if (this == null || _isCurrentPackUIBtnState == _state || _isSwitchPackupBtn)//过滤重复或者切换过度 
            {
                if (_isSwitchPackupBtn)
                    _isNextUIState = _state;
                return;
            }

            _isSwitchPackupBtn = true;
            _isCurrentPackUIBtnState = _state;

            mPackBtnCanvas.DOFade((_state) ? 1 : 0, _state ? 0.5f : 1f).OnComplete(() =>
            {
                _isSwitchPackupBtn = false;

                if (_isCurrentPackUIBtnState != _isNextUIState)//切换过度中改变状态
                    _ShowPackupBtnTween(_isNextUIState);
            });
            mPackBtnCanvas.blocksRaycasts = _state;
        }

        /// <summary>
        /// 显示级别变化的时候,显示不同的地图sp格子准备调整
        /// </summary>
        private void _OnMapScaleTypeChange()
        {
            // An empty list skips the tile loop but still flushes pending label refreshes and
            // pending jump selection, dispatches RefrehMapBuildAndMove, and updates the fight
            // panel.
            updateTileData(new List<MapTileData>());
        }

        private void _OnMapShowTile(int u, int v, int type)
        {
            // Both u and v are checked against tileDataUMaxNum, so valid indices are
            // 0..tileDataUMaxNum-1 on each axis.
            if (u < 0 || u > mapView.tileDataUMaxNum - 1 || v < 0 || v > mapView.tileDataUMaxNum - 1)
                return;
            int posInt = MapUtils.UVToInt(u, v);
            // Existing labels and effects at this point are released first, so showing the same
            // tile again does not duplicate them.
            ClearFloatingUI(posInt);
            MapEffectManage.Inst.ClearAllEffectForMapTileUpdate(posInt);

            MapTileData tileData = MapModel.Instance.GetMapTileData(posInt);
            MapEffectManage.Inst.CreateNightLight(tileData);

            MapBuildingModel.Instance.RefreshTileDataShowForMapBuilingArea(posInt);
            if (MapBuildingModel.Instance.IsInSocArmamentAtk)
            {
                MapEffectManage.Inst.CreateSocArmamentAtkPoint(MapBuildingModel.Instance.selectSocArmamentData, u, v);
            }
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.OnMapPointUpdate, posInt, tileData);

            // Config resource points are recognised by sprite type before any data-class check.
            // The data-class branches are tested in order, and the first match wins.
            if (TileMapData.IsConfigResPoint(type))
            {
                SetFloatingUI(u, v, type);

            }
            else if (tileData is MapTileMonsterData)
            {
                OnMapTileMonsterData(u, v, type);
            }
            else if (tileData is MapTileRoleData)
            {
                OnMapTileRoleData(tileData, u, v, type);
            }
            else if (tileData is MapTileTownData)
            {
                OnMapTileTownData(tileData, u, v, type);
            }
            else if (tileData is MapTileBuildingData)
            {
                OnMapTileBuildingData(tileData, u, v, type);
            }
            // Closes the function menu if it was open on the tile just redrawn.
            if (MapFuncMenuManage.Inst.IsOpenTileMapFuncMenu(posInt))
            {
                MapFuncMenuManage.Inst.HideFuncMenu(true, false);
            }
        }

        /// <summary>
        /// 构建某个位置的野怪数据
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <param name="type"></param>
        private void OnMapTileMonsterData(int u, int v, int type)
        {
            MapEffectManage.Inst.CreateMonster(u, v);
            SetFloatingUI(u, v, type);
        }

        /// <summary>
        /// 创建某个位置id的玩家数据
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <param name="type"></param>
        private void OnMapTileRoleData(MapTileData _data, int u, int v, int type)
        {
            MapTileRoleData tileRoleData = _data as MapTileRoleData;
            if (tileRoleData.OtherplayerInfo != null)
            {
                MapEffectManage.Inst.CheckAndCreateCitySkin(_data);
                if (!MapModel.Instance.DummyMap && tileRoleData.OtherplayerInfo.IsProtect && mapView.mShowType == TileMapZoomType.Normal)
                {
                    MapEffectManage.Inst.CreateProtect(_data, type);
                }
                SetFloatingUI(u, v, type);
            }
        }

        /// <summary>
        /// Protection takes precedence; the injured effect shows only for unprotected towns whose
        /// tower state is not Normal.
        /// </summary>
        private void OnMapTileTownData(MapTileData _data, int u, int v, int type)
        {
            MapTileTownData townData = _data as MapTileTownData;

            if (townData.IsProtect())
            {
                MapEffectManage.Inst.CreateProtect(_data, type);
            }
            else
            {
                if (townData.NowTowerState != CityTowerDamageState.Normal)
                {
                    MapEffectManage.Inst.CreateInjured(_data, type, townData.NowTowerState);
                }
            }

            SetFloatingUI(u, v, type);
        }

        /// <summary>
        /// Town-building data is skipped unless the sprite type is a town-building type. Destroyed
        /// buildings draw the sprite with the "_Destroyed" suffix, and the four construction states
        /// add a build effect. The area marker passes 1 for the player's own alliance and 0
        /// otherwise.
        /// </summary>
        private void OnMapTileBuildingData(MapTileData _data, int u, int v, int type)
        {
            MapTileBuildingData mapTileBuildingData = _data as MapTileBuildingData;
            if (mapTileBuildingData is MapTileTownBuildingData && !TileMapData.IsTownBuilding(type))
            {
                return;
            }
            var stage = mapTileBuildingData.GetCurBuildingState();
            switch (stage)
            {
                case MapBuildingState.Upgrading:
                case MapBuildingState.Building:
                case MapBuildingState.Repairing:
                case MapBuildingState.Rebuilding:
                    mapView.DrawTileSp2(mapTileBuildingData.u, mapTileBuildingData.v, mapTileBuildingData.spriteId);
                    SetFloatingUI(u, v, type);
                    MapEffectManage.Inst.CreateMapBuildingBuildEffect(mapTileBuildingData);
                    break;
                case MapBuildingState.Destroyed:
                    mapView.DrawTileSp2(mapTileBuildingData.u, mapTileBuildingData.v, mapTileBuildingData.spriteId, "_Destroyed");
                    SetFloatingUI(u, v, type);
                    break;
                default:
                    mapView.DrawTileSp2(mapTileBuildingData.u, mapTileBuildingData.v, mapTileBuildingData.spriteId);
                    SetFloatingUI(u, v, type);
                    break;
            }
            MapEffectManage.Inst.CreateMapTileArea(mapTileBuildingData.GetPosInt, mapTileBuildingData.IsMySociatyData ? 1 : 0);
        }

        /// <summary>
        /// Ignores a bool payload. A string payload is taken as an alliance uid: line colours are
        /// refreshed for it, then every label.
        /// </summary>
        private void _RefreshMapThingsShowWithSiciaty(params object[] args)
        {
            if (args[0] is bool)
                return;
            string sociatyUID = args[0] as string;
            MapEffectManage.Inst.RefreshLinesColor(sociatyUID);
            RefreshAllFloatingUI(TileDataType.none);
        }
        #region FloatingUI

        /// <summary>
        /// Returns a label to the pool. The handler is detached from its target, parked far
        /// off-screen at y = int.MaxValue and pooled. The key is removed even when the stored
        /// handler is null.
        /// </summary>
        void ClearFloatingUI(int key)
        {
            if (_floatingUI == null)
            {
                _floatingUI = new Dictionary<int, FloatingItemHandler>();
            }
            if (_floatingUI.ContainsKey(key))
            {
                if (_floatingUI[key] != null)
                {
                    _floatingUI[key].FloatingTarget = null;
                    _floatingUI[key].transform.localPosition = new Vector3(0, int.MaxValue, 0);
                    _floatingUIPool.Add(_floatingUI[key]);
                }
                _floatingUI.Remove(key);
            }
        }

        /// <summary>
        /// Destroys every in-use and pooled label object and empties the pending-refresh map as
        /// well.
        /// </summary>
        void ClearAllFloatingUI()
        {
            if (_floatingUI == null || _floatingUI.Count == 0)
            {
                return;
            }
            List<FloatingItemHandler> handlers = new List<FloatingItemHandler>(_floatingUI.Values);
            for (int i = 0; i < handlers.Count; i++)
            {
                if (handlers[i] != null)
                {
                    Destroy(handlers[i].gameObject);
                }
            }
            _floatingUI.Clear();
            for (int i = 0; i < _floatingUIPool.Count; i++)
            {
                if (_floatingUIPool[i] != null)
                {
                    Destroy(_floatingUIPool[i].gameObject);
                }
            }
            _floatingUIPool.Clear();
            _needRefreshFloatDataDic.Clear();
        }

        /// <summary>
        /// 刷新所有显示名字的悬浮UI
        /// </summary>
        /// <param name="args"></param>
        void RefreshAllFloatingUI(params object[] args)
        {
            TileDataType type = (TileDataType)args[0];
            if (_floatingUI == null || _floatingUI.Count == 0)
            {
                return;
            }
            List<int> keys = new List<int>(_floatingUI.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                Vector2 v = MapUtils.StrToUV(keys[i].ToString());
                int _type = mapView.GetDataForUV((int)v.x, (int)v.y, true);
                if (type == 0 || (byte)_type == (byte)type)
                {
                    SetFloatingUI((int)v.x, (int)v.y, _type);
                }
            }
        }
        /// <summary>
        /// The task whose monsters are marked, with -1 meaning none, and the monster sids that get
        /// a mark.
        /// </summary>
        private long _nowMonsterTaskSid = -1;
        private List<long> _nowShowMonsterList;
        /// <summary>
        /// args[0] must be a boxed long, since unboxing an int as long throws. After storing the
        /// task and list, only monster labels are refreshed.
        /// </summary>
        private void ShowTaskMonster(params object[] arg)
        {
            _nowMonsterTaskSid = (long)arg[0];
            _nowShowMonsterList = arg[1] as List<long>;
            RefreshAllFloatingUI(TileDataType.monster);
        }
        private void OnTaskChange(params object[] arg)
        {
            if (_nowMonsterTaskSid == -1)
                return;
            if (TaskSystemModel.Inst.IsTaskFinishByTaskId(_nowMonsterTaskSid))
            {
                // Passes -1L so the unboxing in ShowTaskMonster succeeds; the empty list clears
                // every mark.
                ShowTaskMonster(-1L, new List<long>());
            }
        }

        /// <summary>
        /// Loads a new label only for a live tile; player cities anchor on the tile's ShowTile
        /// child. The handler enters _floatingUI only when the load callback runs, so the
        /// SetFloatingUI call that started the load finds no entry and skips its data refresh.
        /// </summary>
        void CreateFloatingUI(int u, int v, int type)
        {
            TileShowInfo _tile = mapView.GetLiveTile(u, v);
            if (_tile == null)
            {
                return;
            }

            ResourceTool.CreatObj("TSUprefabs/MapView/MapShowItem", delegate (GameObject cloneShowItem)
            {
                cloneShowItem.SetActive(true);
                cloneShowItem.transform.SetAsFirstSibling();
                RectTransform _floatingRect = cloneShowItem.GetComponent<RectTransform>();
                Transform scaleRoot = _tile.transform;
                if (TileMapData.IsPlayerCity(type))
                {
                    scaleRoot = _tile.ShowTile;
                }
                FloatingItemHandler _floatingItem = AppMain.Instance.GetManager<AorUIManager>()
                           .AddFloatingUiItemToUIBackLayer(scaleRoot, _floatingRect, mapView.viewCamera,
                           new Vector2(0, 0), Vector3.zero, ScaleType.UniformScale, 10f, ScaleModeType.OnlyScale);
                _floatingItem.ItemScaleDef = 3.74f;
                int posInt = MapUtils.UVToInt(u, v);
                _floatingUI.Add(posInt, _floatingItem);
                // Keeps the cloud and bird root above the newly added label on the back layer.
                if (_cloudAndBirdRoot != null)
                    _cloudAndBirdRoot.SetAsLastSibling();
            }, ELoadType.Default, true, Main.Inst.GetManager<AorUIManager>().UIBackLayer);
        }

        /// <summary>
        /// 有空闲的item可用的情况下使用
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <param name="type"></param>
        void SetFloatingUIForPool(int u, int v, int type)
        {
            TileShowInfo _tile = mapView.GetLiveTile(u, v);
            Transform scaleRoot = _tile.transform;
            if (TileMapData.IsPlayerCity(type))
            {
                scaleRoot = _tile.ShowTile;
            }
            FloatingItemHandler _floatingItem = _floatingUIPool[0];
            _floatingItem.gameObject.SetActive(true);
            _floatingItem.FloatingTarget = scaleRoot;
            if (_floatingItem.IsInit)
            {
                _floatingItem.setPostionOnScreen();
            }
            int posInt = MapUtils.UVToInt(u, v);
            _floatingUI.Add(posInt, _floatingItem);
            _floatingUIPool.RemoveAt(0);
        }

        /// <summary>
        /// On the dummy map labels are skipped unless forced. Config resource points without model
        /// data get a synthesized data object. A label is reused from the pool or loaded, then
        /// refreshed with the data, type, monster-mark test and current zoom type.
        /// </summary>
        void SetFloatingUI(int u, int v, int type, bool _force = false)
        {
            if (MapModel.Instance.DummyMap && !_force)
                return;
            MapTileData tileData = MapModel.Instance.GetMapTileData(MapUtils.UVToInt(u, v));
            if (tileData == null && TileMapData.IsConfigResPoint(type))
            {
                tileData = MapTileData.CreateData(u, v, type);
            }
            int posInt = MapUtils.UVToInt(u, v);
            if (!_floatingUI.ContainsKey(posInt))//体会引用赋值
            {
                if (_floatingUIPool.Count > 0)
                {
                    SetFloatingUIForPool(u, v, type);
                }
                else
                {
                    CreateFloatingUI(u, v, type);
                }
            }

            if (!_floatingUI.ContainsKey(posInt) || _floatingUI[posInt] == null)
                return;
            Transform itemTrans = _floatingUI[posInt].transform;
            itemTrans.GetComponent<MapFloatingItem>().RefreshData(tileData, type, _NeedShowMonsterMark, mapView.mShowType);
            itemTrans.gameObject.SetActive(itemTrans.gameObject.activeSelf);
        }

        /// <summary>
        /// True only while a task is marked and its monster list contains the sid.
        /// </summary>
        bool _NeedShowMonsterMark(long sid)
        {
            return _nowMonsterTaskSid != -1 && _nowShowMonsterList != null && _nowShowMonsterList.IndexOf(sid) != -1;
        }

        /// <summary>
        /// 这个格子不显示了
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void _OnMapHideTile(int x, int y)
        {
            int posInt = MapUtils.UVToInt(x, y);
            ClearFloatingUI(posInt);
            MapEffectManage.Inst.ClearAllEffectForMapTileUpdate(posInt);
            if (_needRefreshFloatDataDic.ContainsKey(posInt))
            {
                _needRefreshFloatDataDic.Remove(posInt);
            }
            if (MapFuncMenuManage.Inst.IsOpenTileMapFuncMenu(posInt))
            {
                MapFuncMenuManage.Inst.HideFuncMenu(true, true);
            }
            _cityFightPanel.HideFloating(posInt.ToString());
        }
        #endregion FloatingUI
        /// <summary>
        /// Mirrors the live map position into the top panel inputs and broadcasts OnMapMoving.
        /// </summary>
        private void _OnMoveMapPosition(int x, int y)
        {
            _topPanel.inputX.text = x.ToString();
            _topPanel.inputY.text = y.ToString();

            Main.Inst.GlobalEvent.DispatchEvent(eName.OnMapMoving, x, y);
            _compassView.UpdateCompass();
        }

        void _OnMapDragPosition()
        {
            _ShowMainGameControllerTween(false);
            _ShowPackupBtnTween(false);
        }

        /// <summary>
        /// Setting _isNextUIState true makes any fade still running settle on shown.
        /// </summary>
        void _OnMapDragEndPosition()
        {
            if (this == null)
                return;
            _ShowMainGameControllerTween(true);
            _ShowPackupBtnTween(true);
            _isNextUIState = true;
        }

        /// <summary>
        /// Acts only when the logic cell differs from the last requested one; staying in the same
        /// cell cancels a pending request. The first request and normal moves restart a 0.5 s
        /// timer, so only the final stop of a drag fetches. While the army menu is open, a fetch is
        /// made directly at most every 2 s. For example, last fetch at t=100: a stop at 101 is
        /// skipped, one at 103 fetches.
        /// </summary>
        private void _OnMoveMapEndPosition(int u, int v)
        {
            if (MapUtils.GetLogicPos(u, v) != _LastInfoLogicPos)
            {
                _lastUpdateU = u;
                _lastUpdateV = v;
                int pos = MapUtils.UVToInt(_lastUpdateU, _lastUpdateV);
                if (_lastInfoPos == -1)
                {
                    if (PlayerModel.Inst.Uid != null && !MapModel.Instance.DummyMap)
                    {
                        isInitTileDataFinish = false;
                        TimerManager.RemoveTimer(GetMapInfoTimer);
                        TimerManager.AddTimer(0.5f, GetMapInfoTimer, true);
                    }
                }
                else if (PlayerModel.Inst.Uid != null)
                {
                    if (MapFuncMenuManage.Inst.armyfloatingFuncUI == null || !MapFuncMenuManage.Inst.armyfloatingFuncUI.gameObject.activeInHierarchy)
                    {
                        TimerManager.RemoveTimer(GetMapInfoTimer);
                        TimerManager.AddTimer(0.5f, GetMapInfoTimer, true);
                    }
                    else
                    {
                        if (_lastGetInfoTimeForArmy == -1 || (TimeKit.GetSecondTime() - _lastGetInfoTimeForArmy) > 2.0f)
                        {
                            _lastGetInfoTimeForArmy = TimeKit.GetSecondTime();
                            GetMapInfoTimer();
                        }
                    }
                }
            }
            else
            {
                TimerManager.RemoveTimer(GetMapInfoTimer);
            }
        }

        /// <summary>
        /// Time of the last direct fetch made while the army menu was open, with -1 meaning none
        /// yet.
        /// </summary>
        private int _lastGetInfoTimeForArmy = -1;

        /// <summary>
        /// Moves the request centre without scheduling a request.
        /// </summary>
        public void UpdateMapDragData(int newU, int newV)
        {
            _lastUpdateU = newU;
            _lastUpdateV = newV;
        }

        /// <summary>
        /// The first request asks for one point; later ones send both the previous and the new
        /// position. Either also carries the nearby town's config id, or 0. _lastInfoPos is updated
        /// before the reply arrives, so the reply handler and the line removal below both use the
        /// new position.
        /// </summary>
        public void GetMapInfoTimer()
        {
            int pos = MapUtils.UVToInt(_lastUpdateU, _lastUpdateV);
            MapTileTownData _townData = SearchTwonWithNowPos(_lastUpdateU, _lastUpdateV, 2);
            if (_lastInfoPos == -1)
            {
                GameNetBase.getNet<MapNet>().GetMapInfoWithPiont(pos.ToString(), _townData == null ? 0 : _townData.Config.id, HanderServerUpdateTileData);
            }
            else
            {
                GameNetBase.getNet<MapNet>().GetMapInfoWithLine(_lastInfoPos.ToString(), pos.ToString(), _townData == null ? 0 : _townData.Config.id, HanderServerUpdateTileData);
            }
            _lastInfoPos = pos;
            MapEffectManage.Inst.RemoveMapLineForLastPos(MapUtils.StrToUV(_lastInfoPos.ToString()));
        }

        /// <summary>
        /// Reads three arrays from the reply. A missing "around" returns before anything is
        /// cleared. Otherwise, stored data around _lastInfoPos is cleared and replaced. A missing
        /// "line" or "map_build" returns early and leaves isInitTileDataFinish false; empty arrays
        /// are skipped but processing continues.
        /// </summary>
        void HanderServerUpdateTileData(object obj)
        {
            if (this == null)
                return;
            ErlKVMessage kvs = obj as ErlKVMessage;

            ErlArray erlArray = kvs.GetValue("around") as ErlArray;
            if (erlArray == null)
                return;
            Vector2 _lastInfoUV = MapUtils.StrToUV(_lastInfoPos.ToString());
            MapModel.Instance.ClearDataForPos(mapView, (int)_lastInfoUV.x, (int)_lastInfoUV.y);
            List<MapTileData> _tileDatas = MapNet.HandleMapInfo(erlArray);
            updateTileData(_tileDatas, () =>
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.OnMapInfoUpdate, mapView, _lastInfoPos, _LastInfoLogicPos);
            });

            erlArray = kvs.GetValue("line") as ErlArray;
            if (erlArray == null)
                return;
            if (erlArray.Value.Length != 0)
            {
                List<MapArmyData> _armyData = MapNet.HandleMapArmyListInfo(erlArray);
                UpdateMapArmyDataList(_armyData);
            }
            erlArray = kvs.GetValue("map_build") as ErlArray;
            if (erlArray == null)
                return;
            if (erlArray.Value.Length != 0)
            {
                List<MapTileData> buildTileDatas = MapNet.HandleMapInfo(erlArray);
                updateTileData(buildTileDatas);
            }
            isInitTileDataFinish = true;
        }

        /// <summary>
        /// 查找当前位置附近城镇,玩家计算战争迷雾驱散
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        private MapTileTownData SearchTwonWithNowPos(int u, int v, int serchSize = 2)
        {
            var nowArea = MapModel.Instance.GetAreaForUV(u, v);
            if (nowArea == null)
                return null;
            Vector2 logicPos = MapUtils.GetLogicPos(u, v);
            for (int j = 0; j < nowArea.ContainTown.Length; j++)
            {
                var townSid = nowArea.ContainTown[j];
                var townConfig = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(townSid);
                Vector2 townLogicPos = MapUtils.GetLogicPos(townConfig.UVCoord[0], townConfig.UVCoord[1]);
                int disX = Mathf.Abs((int)(logicPos.x - townLogicPos.x));
                int disY = Mathf.Abs((int)(logicPos.y - townLogicPos.y));
                if (disX + disY <= serchSize)
                {
                    int posInt = MapUtils.UVToInt(townConfig.UVCoord[0], townConfig.UVCoord[1]);
                    return MapModel.Instance.GetMapTileData(posInt) as MapTileTownData;
                }
            }
            return null;
        }

        /// <summary>
        /// arr[0] holds the tile list; an optional arr[1] bool is passed on as isPush.
        /// </summary>
        void HanderServerUpdateMapTileData(params object[] arr)
        {
            if (this == null || base.gameObject == null)
                return;
            if (arr.Length > 1)
            {
                updateTileData(arr[0] as List<MapTileData>, null, (bool)arr[1]);
            }
            else
            {
                updateTileData(arr[0] as List<MapTileData>);
            }
        }


        /// <summary>
        /// arg[0] is the queue type. For Protect, arg[2] is a packed position whose protection
        /// effect is cleared. For MapCityState, arg[2] is the town: a protected town loses its
        /// effect, any other state purges the MapCityRefreshArmy queue.
        /// </summary>
        void OnQueueDel(object[] arg)
        {
            MSGQueueType type = (MSGQueueType)arg[0];

            if (type == MSGQueueType.Protect)
            {
                int posInt = (int)arg[2];
                MapEffectManage.Inst.ClearProtect(posInt);
            }
            else if (type == MSGQueueType.MapCityState)
            {
                MapTileTownData townData = arg[2] as MapTileTownData;
                if (townData.State == MapCityState.Protect)
                {
                    MapEffectManage.Inst.ClearProtect(townData.GetPosInt);
                }
                else
                {
                    MSGQuequeManager.Inst.RemoveAllDataFromMSGQueueType(MSGQueueType.MapCityRefreshArmy);
                }
            }
        }

        /// <summary>
        /// A formation change whose target is a player city refreshes every label.
        /// </summary>
        void OnQueueChange(object[] arg)
        {
            MSGQueueType type = (MSGQueueType)arg[0];
            if (type == MSGQueueType.Formation)
            {
                MapArmyData data = arg[2] as MapArmyData;
                if (data.endPosype == MapInfoType.role_show)
                {
                    RefreshAllFloatingUI(TileDataType.none);
                }
            }
        }

        /// <summary>
        /// StartCoroutine runs the coroutine up to its first yield before returning, so the first
        /// tiles are applied at once. The fight panel is refreshed right away, before the later
        /// batches land.
        /// </summary>
        public void updateTileData(List<MapTileData> _list, CallBack _overback = null, bool isPush = false)
        {
            StartCoroutine(UpdateTileThing(_list, _overback, isPush));
            _cityFightPanel.SetPanelInfo(mapView, SearchTwonWithNowPos(_lastUpdateU, _lastUpdateV, 2));
        }
        /// <summary>
        /// Applies entries that are empty or already stored in MapModel and skips the rest. It
        /// yields after indices 3, 6, 9 and so on, so a 10-item list takes indices 0..3 in the
        /// first frame, 4..6 in the next and 7..9 in the third. Pending label refreshes follow,
        /// five per frame. Then a pending jump selection runs, and the completion callback comes
        /// last.
        /// </summary>
        IEnumerator UpdateTileThing(List<MapTileData> _list, CallBack _overback = null, bool isPush = false)
        {
            for (int i = 0; i < _list.Count; i++)
            {
                if (_list[i].Type == MapInfoType.empty || MapModel.Instance.GetMapTileData(_list[i].GetPosInt) != null)
                {
                    updateTileData(_list[i], isPush);
                    if (i > 0 && i % 3 == 0)
                    {
                        yield return null;
                    }
                }
            }
            List<int> keys = new List<int>(_needRefreshFloatDataDic.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                int v = keys[i];
                // The key is checked again because _OnMapHideTile can remove entries between the
                // frames this loop yields on.
                if (_needRefreshFloatDataDic.ContainsKey(v))
                {
                    Vector2 uv = MapUtils.StrToUV(v.ToString());
                    SetFloatingUI((int)uv.x, (int)uv.y, _needRefreshFloatDataDic[v]);
                    _needRefreshFloatDataDic.Remove(v);
                    if (i > 0 && i % 5 == 0)
                    {
                        yield return null;
                    }
                }
            }
            if (_showTileSelectType == MapJumpType.OpenMenu)
            {
                _OnClickTile(_junpU, _junpV, () =>
                {
                    if (showFuncCallback != null)
                    {
                        showFuncCallback();
                    }
                    showFuncCallback = null;
                });
            }
            else if (_showTileSelectType == MapJumpType.JustShowSelect)
            {
                _OnClickTile(_junpU, _junpV, () =>
                {
                    MapFuncMenuManage.Inst.JustShowSelectBg();
                    if (showFuncCallback != null)
                    {
                        showFuncCallback();
                    }
                    showFuncCallback = null;
                });
            }
            // The pending selection is consumed, so only the first batch after a jump selects the
            // tile.
            _showTileSelectType = MapJumpType.None;
            //刷新建筑区域 刷新野怪周围/主城区域
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefrehMapBuildAndMove);
            if (_overback != null)
            {
                _overback();
            }
        }

        /// <summary>
        /// Redraws one tile, using the byte of spriteId, so ids above 255 wrap (300 draws as 44).
        /// Empty data keeps a config resource sprite in place. A monster dies after 1.5 s with its
        /// effect, and that path returns without the immediate redraw. A map building has its tower
        /// effect cleared.
        /// </summary>
        public void updateTileData(MapTileData _data, bool isPush = false)
        {
            if (_data.Type == MapInfoType.empty)
            {
                int v = mapView.GetDataForUV(_data.u, _data.v);
                if (TileMapData.IsConfigResPoint(v))
                {
                    _data.spriteId = v;
                }
                else if (TileMapData.IsMonstor(v))
                {
                    //添加野怪死亡的特效
                    TimerManager.AddTimer(1.5f, () =>
                    {
                        if (mapView == null)
                            return;
                        MapEffectManage.Inst.PlayMonsterDead(MapUtils.UVToInt(_data.u, _data.v));
                        mapView.UpdateTileData((byte)_data.spriteId, _data.u, _data.v);
                    });
                    return;
                }
                else if (TileMapData.IsMapBuilding(v))
                {
                    MapEffectManage.Inst.ClearTownTowerEffect(_data.GetPosInt);
                }
            }
            mapView.UpdateTileData((byte)_data.spriteId, _data.u, _data.v);
        }

        public void UpdateMapArmyDataList(List<MapArmyData> _list)
        {
            StartCoroutine(UpdateArmyThing(_list));
        }

        /// <summary>
        /// Distance is taken from the view's logic centre to each march segment. The first army
        /// beyond mapLineMaxDistanceOutScreen ends the coroutine, which also skips the final line
        /// redraw. Each unexpired army is pushed to LineManager and then to MapModel, one frame
        /// apart.
        /// </summary>
        IEnumerator UpdateArmyThing(List<MapArmyData> _list)
        {
            for (int i = 0; i < _list.Count; i++)
            {
                MapArmyData data = _list[i];
                double lineDis = MathUtils.PointToSegDist(new Vector2(mapView.logicIndexU, mapView.logicIndexV), data.startPos, data.endPos);
                if (Mathf.FloorToInt((float)lineDis) > MapEffectManage.Inst.mapLineMaxDistanceOutScreen)
                {
                    yield break;
                }
                if (data.endTime > TimeKit.GetSecondTime())
                {
                    LineManager.Inst.UpMapMarchData(data);
                    yield return null;
                    MapModel.Instance.UpdataMapArmyData(data);
                    yield return null;
                }
            }
            UpdateMapMarchLineData();
        }
        /// <summary>
        /// Redraws a line for every march held by _lineManager, which must already be set by
        /// _InitLineManage.
        /// </summary>
        void UpdateMapMarchLineData(params object[] arg)
        {
            for (int i = 0; i < _lineManager.AllMapMarchData.Count; i++)
            {
                MapMarchData _data = _lineManager.AllMapMarchData[i];
                MapEffectManage.Inst.UpdateMapLine(_data);
            }
        }

        /// <summary>
        /// 缩放地图的时候,刷新指南针显示
        /// </summary>
        /// <param name="scale"></param>
        void _OnScaleTileMap(float scale)
        {
            _compassView.UpdateCompass();
            if (mapView.LastShowType != mapView.mShowType)
            {
                switch (mapView.mShowType)
                {
                    case TileMapZoomType.Normal:
                        MapEffectManage.Inst.ClearCloud();
                        break;
                    case TileMapZoomType.UIShow:
                        MapEffectManage.Inst.ShowCloud();
                        break;
                }
            }
        }

        /// <summary>
        /// In armament attack mode the click is handed to MapBuildingModel. Clicking a tile whose
        /// menu is open closes it. Otherwise the covering 45R tile's data decides whether server
        /// details are fetched before the menu opens: resources always, own-alliance towns and town
        /// buildings through their town's InfoSid. The town-building branch casts to
        /// TileTownBuilding_BowTowerData, so any other subclass there throws.
        /// </summary>
        void _OnClickTile(int u, int v, CallBack openViewCallBack = null)
        {
            int posInt = MapUtils.UVToInt(u, v);
            if (MapBuildingModel.Instance.IsInSocArmamentAtk)
            {
                MapBuildingModel.Instance.OnTileClick(mapView, u, v);
                return;
            }
            if (MapFuncMenuManage.Inst.IsOpenTileMapFuncMenu(posInt))
            {
                MapFuncMenuManage.Inst.HideFuncMenu(true, true);
            }
            else
            {
                GameAudioManager.Inst.PlayAudioByID(113);

                TileMapData45R tileMapData45R = MapModel.Instance.FindTileMapData(u, v);
                MapTileData _tileData = MapModel.Instance.GetMapTileData(tileMapData45R.GetPosInt);
                if (_tileData == null)
                {
                    MapFuncMenuManage.Inst.ShowFuncMenu(u, v, openViewCallBack);
                }
                else
                {
                    if (_tileData is MapTileResourceData)
                    {
                        GameNetBase.getNet<MapNet>().GetMapResSimpleInfo(posInt.ToString(), (maptiledatas) =>
                        {
                            MapFuncMenuManage.Inst.ShowFuncMenu(u, v, openViewCallBack);
                        });
                    }
                    else if (_tileData is MapTileTownData)
                    {
                        if (_tileData.IsMySociatyData)
                        {
                            MapBuildingModel.Instance.GetTownBuildingDataFromServce((int)_tileData.InfoSid, () =>
                            {
                                MapFuncMenuManage.Inst.ShowFuncMenu(u, v, openViewCallBack);
                            });
                        }
                        else
                        {
                            MapFuncMenuManage.Inst.ShowFuncMenu(u, v, openViewCallBack);
                        }
                    }
                    else if (_tileData is MapTileTownBuildingData)
                    {
                        if (_tileData.IsMySociatyData)
                        {
                            MapBuildingModel.Instance.GetTownBuildingDataFromServce(
                                (int)(((TileTownBuilding_BowTowerData)_tileData).ParenTileTownData.InfoSid), () =>
                                {
                                    MapFuncMenuManage.Inst.ShowFuncMenu(u, v, openViewCallBack);
                                });
                        }
                        else
                        {
                            MapFuncMenuManage.Inst.ShowFuncMenu(u, v, openViewCallBack);
                        }
                    }
                    else
                    {
                        MapFuncMenuManage.Inst.ShowFuncMenu(u, v, openViewCallBack);
                    }
                }
            }
        }
        /// <summary>
        /// Pending jump target, selection mode and callback, set by _OnMapLocateTo and consumed by
        /// UpdateTileThing after the next data batch.
        /// </summary>
        int _junpU, _junpV;
        MapJumpType _showTileSelectType = MapJumpType.None;
        CallBack showFuncCallback;
        /// <summary>
        /// Coordinates are parsed from their string form, so either ints or strings work. When the
        /// target's logic cell is already loaded, selection, callback and the OnMapInfoUpdate
        /// broadcast happen immediately. A target away from the current view centre triggers
        /// LocateToUV, whose move end fetches data, and the later UpdateTileThing pass performs the
        /// selection. Locating also forces the UI back to shown.
        /// </summary>
        void _OnMapLocateTo(params object[] args)
        {
            MapFuncMenuManage.Inst.HideFuncMenu(true, true);
            _junpU = StringUtils.Str2Int(args[0].ToString());
            _junpV = StringUtils.Str2Int(args[1].ToString());
            _showTileSelectType = (MapJumpType)args[2];
            if (args.Length > 3)
            {
                showFuncCallback = (CallBack)args[3];
            }
            if (MapUtils.GetLogicPos(_junpU, _junpV) == _LastInfoLogicPos && isInitTileDataFinish)
            {
                if (_showTileSelectType == MapJumpType.OpenMenu)
                {
                    _OnClickTile(_junpU, _junpV, showFuncCallback);
                }
                else if (_showTileSelectType == MapJumpType.JustShowSelect)
                {
                    MapFuncMenuManage.Inst.ShowFuncMenu(_junpU, _junpV, MapFuncMenuManage.Inst.JustShowSelectBg);
                }

                _showTileSelectType = MapJumpType.None;
                if (showFuncCallback != null)
                {
                    showFuncCallback();
                }
                showFuncCallback = null;

                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.OnMapInfoUpdate, mapView, _lastInfoPos, _LastInfoLogicPos);
            }
            if (_junpU == mapView.logicIndexU && _junpV == mapView.logicIndexV)
            {
                _compassView.UpdateCompass();
            }
            else
            {
                if (showFuncCallback != null)
                    showFuncCallback();
                mapView.LocateToUV(_junpU, _junpV);
                _ShowMainGameControllerTween(true);
                _ShowPackupBtnTween(true);
                _isNextUIState = true;
            }
        }

        /// <summary>
        /// args are the target UV string, the move type and a cost or item sid, with an optional
        /// callback. Payment is deducted only in the server reply: one item for item moves, cost
        /// coins for Rmb. After that the city position is updated and the camera is guided to it.
        /// </summary>
        private void OnCityMoveClick(params object[] args)
        {
            string posUV = args[0] as string;
            CityMoveType type = (CityMoveType)args[1];
            int cost = (int)args[2];
            CallBack callback = null;
            if (args.Length > 3)
            {
                callback = (CallBack)args[3];
            }
            GameNetBase.getNet<MapNet>().MoveMapCity(posUV, type, (obj) =>
            {
                Vector2 _uv = MapUtils.StrToUV(obj.ToString());
                switch (type)
                {
                    case CityMoveType.MoveItem:
                    case CityMoveType.AdvMoveItem:
                        BagManager.Inst.RemoveItemData(cost, 1, true);
                        break;
                    case CityMoveType.Rmb:
                        PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, cost);
                        break;
                    case CityMoveType.None:
                        break;
                }
                //随机迁城以后重置附近搜索数据
                MapModel.Instance.IsMovedCity_NearSearch = true;
                MapModel.Instance.ChangeMyCityMapPos((int)_uv.x, (int)_uv.y);
                GameAudioManager.Inst.PlayAudioByID(10040);
                FunctionGuide.Instance.GuideMapView_Pos(MapModel.Instance.MyCityPosX, MapModel.Instance.MyCityPosY, callback);
            });
        }

        private void _LocationMapArmy(params object[] arr)
        {
            MapArmyData _army = arr[0] as MapArmyData;
            MapEffectManage.Inst.OnClickArmy(_army);
        }

        /// <summary>
        /// A random move; the 0,0 coordinates are sent along but the move is random.
        /// </summary>
        public static void MoveCity()
        {
            MoveCity(0, 0, true);
        }

        public static void MoveCity(int u, int v)
        {
            MoveCity(u, v, false);
        }

        /// <summary>
        /// 迁移主城
        /// </summary>
        public static void MoveCity(int u, int v, bool isRandom)
        {
            CityMoveType type = CityMoveType.Rmb;
            ItemConfig config = BagManager.GetItemConfigByChildType(isRandom ? ItemChildType.city_move : ItemChildType.adv_city_move);
            ItemData data = BagManager.Inst.GetItemDataBySid(config.id);
            long costOrItemSid = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.Advance_CityMoveCost));
            if (data != null)
            {
                costOrItemSid = data.sid;
                if (isRandom)
                {
                    type = CityMoveType.MoveItem;
                    if (!BagManager.Inst.CheckItemCountEnough(data.sid, 1, true))
                        return;
                }
                else
                {
                    type = CityMoveType.AdvMoveItem;
                    if (!BagManager.Inst.CheckItemCountEnough(data.sid, 1))
                    {
                        type = CityMoveType.Rmb;
                        costOrItemSid = StringUtils.Str2Long(GameUtils.GetGlobalDef(GlobalDef.Advance_CityMoveCost));
                    }
                }
            }
            else if (isRandom)
            {
                HonorCore.Log.Error("随机迁城类型配置不正确");
                return;
            }
            if (type == CityMoveType.Rmb && !PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.Advance_CityMoveCost))))
                return;

            // Once the formation check passes, the request travels as a CityPositionMove event,
            // handled by OnCityMoveClick, which is subscribed from OnAwake. The cost or sid is
            // narrowed to int on the way.
            FormationManager.Instance.CanMoveCityWithFormation(() => {
                GotoMap(() =>
                {
                    AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.CityPositionMove, MapUtils.UVToStr(u, v), type, (int)costOrItemSid);
                });
            });
        }

        /// <summary>
        /// Covers the three OnAwake subscriptions and every one from OnAddEvent.
        /// </summary>
        private void OnRemoveEvent()
        {
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.CityPositionMove, OnCityMoveClick);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.MapLocateTo, _OnMapLocateTo);
            Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueDel, OnQueueDel);
            Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, OnQueueChange);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.UpdateArmyLine, UpdateMapMarchLineData);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.UpdateMapPoint, this.HanderServerUpdateMapTileData);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.LocationMineMapArmy, _LocationMapArmy);
            Main.Inst.GlobalEvent.RemoveEvent(eName.MapFightResult, _ShowMapFightEffect);
            Main.Inst.GlobalEvent.RemoveEvent(eName.SociatyMemberUpdate, _RefreshMapThingsShowWithSiciaty);
            Main.Inst.GlobalEvent.RemoveEvent(eName.SociatyJoinSuccessfully, _RefreshMapThingsShowWithSiciaty);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.MarkTaskMonster, ShowTaskMonster);
            Main.Inst.GlobalEvent.RemoveEvent(TaskChangeEvent.RefreshView, OnTaskChange);
            Main.Inst.GlobalEvent.RemoveEvent(eName.CityExlie, OnCityExlie);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnCityLvUp, _OnCityLvUp);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshMapFloatingInfo, RefreshAllFloatingUI);
            Main.Inst.GlobalEvent.RemoveEvent(GameEvent.SG_OnUIOpened, OnUIOpened);
            Main.Inst.GlobalEvent.RemoveEvent(GameEvent.SG_OnUIClosed, OnUIClosed);
            ConnectManager.Instance().gameEvent.RemoveEvent(eNetEvent.Reconnect, _OnReconnect);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.CityWarningViewEffect, _OnCityWarningViewEffect);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnDayAndNightChange, _OnDayAndNightChange);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.LoadingComplete, OnCompeletGuide);
        }

        /// <summary>
        /// Tells the server the map is being left (only on the real map with a uid), drops army and
        /// event state, and destroys objects living outside this hierarchy: the map view,
        /// background, labels and function menu UI. It then trims the message queues and disposes
        /// the line manager after base.OnDestroy.
        /// </summary>
        protected override void OnDestroy()
        {
            m_Instance = null;
            if (_cloudAndBirdRT != null)
            {
                RenderTexture.ReleaseTemporary(_cloudAndBirdRT);
            }
            _nowMonsterTaskSid = -1;
            if (PlayerModel.Inst.Uid != null && !MapModel.Instance.DummyMap)
                GameNetBase.getNet<MapNet>().LeavseMap(_lastInfoPos.ToString());
            MapModel.Instance.AllMapArmyDatas.Clear();
            OnRemoveEvent();

            if (mapView != null)
                Destroy(mapView.gameObject);

            if (_background != null)
                Destroy(_background.gameObject);
            ClearAllFloatingUI();
            if (MapFuncMenuManage.Inst.floatingFuncUI != null)
            {
                Destroy(MapFuncMenuManage.Inst.floatingFuncUI.gameObject);
            }
            MapFuncMenuManage.Inst.lastSelectData = null;
            MapEffectManage.Inst.ClearData();
            MapModel.Instance.ClearData();
            _lastInfoPos = -1;
            //清除主城守护数据
            List<MSGQueueItemData> _mqList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Protect);
            // Both loops below walk every entry from the end down to index 0.
            for (int i = _mqList.Count - 1; i >= 0; i--)
            {
                // Only protection entries for the player's own uid survive. The backward walk
                // means RemoveAt never shifts an entry that has not been visited yet.
                if (_mqList[i].SID.ToString() != PlayerModel.Inst.Uid)
                    _mqList.RemoveAt(i);
            }
            //清除行军变化数据
            _mqList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.OtherArmyState);
            for (int i = _mqList.Count - 1; i >= 0; i--)
            {
                MapArmyData data = _mqList[i].Arg as MapArmyData;
                // Army-state entries survive only when the army is heading for the player or for
                // one of their resources.
                if (data == null || (!data.IsArmyGoForMe && !CityEarlyWarningModel.Inst.IsArmyGoForMineRes1(data)))
                    _mqList.RemoveAt(i);
            }
            _floatingUIPool.Clear();
            MSGQuequeManager.Inst.RemoveAllDataFromMSGQueueType(MSGQueueType.MapCityRefreshArmy);
            MSGQuequeManager.Inst.RemoveAllDataFromMSGQueueType(MSGQueueType.MapBuidingState);

            base.OnDestroy();
            if (_lineManager != null)
                _lineManager.Dispose();
            _lineManager = null;

            if (_cloudAndBirdRoot)
            {
                Destroy(_cloudAndBirdRoot.gameObject);
            }

            StopCoroutine(iEUpdate());
        }

        /// <summary>
        /// Runs for the controller's lifetime, ticking LineManager once per frame whenever
        /// _lineManager is set.
        /// </summary>
        IEnumerator iEUpdate()
        {
            while (true)
            {
                if (_lineManager != null)
                {
                    _lineManager.update();
                }
                yield return null;
            }
        }

        /// <summary>
        /// The line root is moved under mapView.LineRoot so lines follow the map's transform, then
        /// reset and put first. _lineManager keeps the LineManager singleton, which OnDestroy
        /// disposes.
        /// </summary>
        void _InitLineManage()
        {
            _ineRoot = mUpMoveNode.Find("LineRoot");
            _HorseRoot = mUpMoveNode.Find("HorseRunnigRoot");
            _ineRoot.SetParent(mapView.LineRoot);
            _ineRoot.localScale = Vector3.one;
            _ineRoot.localPosition = Vector3.zero;
            _ineRoot.SetAsFirstSibling();
            _lineManager = LineManager.Inst;
            _lineManager.Init(_ineRoot, _HorseRoot);
        }

        private System.Collections.Generic.Dictionary<int, int> _needRefreshFloatDataDic = new System.Collections.Generic.Dictionary<int, int>(); //按照坐标记录需要重新刷新UI的信息

        /// <summary>
        /// In-use labels keyed by packed UV position, and released handlers waiting for reuse.
        /// </summary>
        private Dictionary<int, FloatingItemHandler> _floatingUI;
        private List<FloatingItemHandler> _floatingUIPool;

        GameObject mTileObj;
        RenderTexture _cloudAndBirdRT;
        void _InitCloudAndBird(Camera camera)
        {
        }

        /// <summary>
        /// Fade-in-progress flags for the main node and the pack button, and the state to replay
        /// when a fade finishes.
        /// </summary>
        private bool _isSwitchUIState;
        private bool _isSwitchPackupBtn;
        private bool _isNextUIState;
        private bool _isMoveMap;

        Object mMapShowItemObj;
        AorRawImage _roleImage;

        AorButton _packUpBtn;
        GameObject _packUpShowIcon;
        GameObject _packUpHideIcon;
    }
}
