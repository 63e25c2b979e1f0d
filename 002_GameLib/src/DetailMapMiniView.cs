/*
 * Shows a zoomable, draggable mini map through its own perspective camera. A pivot transform's x/y
 * pans the view and the child camera's local z is the zoom. AwakeInit builds the camera and the
 * container transforms. Start then registers global events and calls Init, or in map editor mode
 * the config import callback calls Init instead. Init loads atlases, background pieces, tags and
 * towns through a spawn pool that caches each prefab on first request. Pointer events from the
 * EventTrigger pan, pinch, scroll, click or long-press, while Update clamps the view, recomputes
 * the center grid cell and reacts to camera changes. Every zoom change goes through UpdateScale,
 * which rebuilds town visibility and fight effects whenever the zoom band changes.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using HonorFore.Utils;
using HonorFore.App;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Config;
using HonorFore.GUI.AorUI.Components;
using HonorFore.Pool;
using UnityEngine;
using HonorFore.Asset;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace GameLib
{
    /// <summary>
    /// World positions lie on the z = 0 plane in a diamond layout, and dmCore turns them into
    /// square grid coordinates whose y is negated; grid cells used here run from 0 to 1000 on both
    /// axes.
    /// </summary>
    public class DetailMapMiniView : MonoSwitch
    {
        /// <summary>
        /// Minimum seconds of real time between two accepted map clicks; a release sooner than this
        /// after the last accepted click shows no popup.
        /// </summary>
        public float ClickTime=0.2f;

        public float fusionDistance = 0.02f;

        public float defaultSpritePixelsPerUnit = 100;//创建sprite时候的spritesPerUnit参数
        public float defaultHalfScale=90;//资源比例尺
        /// <summary>
        /// Depth multiplier used when turning a drag's pixel offset into world units; it is scaled
        /// by scaleRatio, so the same finger movement covers less map when zoomed in.
        /// </summary>
        public float dragSpeed = 40f;
        public int ShowRange = 80;//显示资源的UV范围
        public DetailMiniMapWindow mUIWindow;//上层界面

        TileMap2dAssetManager mAssetManager = new TileMap2dAssetManager();//加载配置数据
        List<FloatingItemHandler> mResRangeItem = new List<FloatingItemHandler>();//资源点列表

        /// <summary>
        /// Pointers currently pressed on the map itself, at most two: one pointer pans, two
        /// pointers pinch-zoom, and the first entry is the one a long press reads.
        /// </summary>
        List<UnityEngine.EventSystems.PointerEventData> points = new List<UnityEngine.EventSystems.PointerEventData>();
        /// <summary>
        /// Starts below any real time, so the first click always passes the ClickTime gap check.
        /// </summary>
        float lastClickTime = -1;
        #region 缩放属性
        /// <summary>
        /// Zoom is the camera's local z, so more negative means farther away: -50 is the farthest
        /// view and -15 the closest, and both zoom setters clamp into this range.
        /// </summary>
        public const float maxZoomValue = -50;//地图最大缩放级别值
        public const float minZoomValue = -15;//地图最小缩放级别值
        #endregion

        #region 渲染资源属性
        public const float checkDistance = 5f;//渲染资源间隔
        public const float bufferCheck = 1.2f;//宽度相识检查的缓冲区，用来提前创建周围一圈
        public const float bufferRes = 0.2f;//资源的细分缓冲区
        public const float resouceScale = 0.02f;//资源的比例尺
        /// <summary>
        /// A MapZoom at or above -35 counts as Medium, and anything below it counts as Big.
        /// </summary>
        public const float BigToMeidum = -35;//大地图切换到中地图的临界值
        /// <summary>
        /// With zoom clamped to at most -15, SetMapScale never reaches this threshold, so zooming
        /// through it lands only in Medium or Big.
        /// </summary>
        public const float MediumToSmall = float.MaxValue;//中地图到小地图的临界值
        /// <summary>
        /// Also used as the camera's vertical field of view in degrees.
        /// </summary>
        public const float UpdataResRange = 60;//缩放多少范围刷新资源
        /// <summary>
        /// World-space rectangle the visible area is kept inside; BoundsCheck shrinks it by half
        /// the view size on each side.
        /// </summary>
        readonly int leftWorldValue = -19;//地图世界坐标边界
        readonly int rightWorldValue = 180;
        readonly int topWorldValue = 45;
        readonly int bottomWorldValue = -53;
        #endregion
        #region 显示层次属性
        public const int ResOrderLayer = 1;//资源的层次
        public const int TownOrderLayer = 2;//城市的层次
        #endregion

        /// <summary>
        /// Background pieces whose config id is at most 100; they carry area data and are refreshed
        /// when influence changes.
        /// </summary>
        List<DetailMapMiniBack> influenceBackList = new List<DetailMapMiniBack>();

        #region 型变量
        /// <summary>
        /// Set by a press on the map and cleared by release or by any drag; while it is true,
        /// TriggerPress counts hold time each frame.
        /// </summary>
        bool isOnMapMouseDown = false;//地图按下事件开始
        /// <summary>
        /// Once true, the long press has fired and later frames only grow the window's press
        /// circle.
        /// </summary>
        bool isHasTriggerPress = false;//是否已经触发
        /// <summary>
        /// Seconds of holding before the long press fires.
        /// </summary>
        const float pressJudgeTime = 0.2f;//按下判定时间
        /// <summary>
        /// Circle growth per second, passed to the window each frame after the long press has
        /// fired.
        /// </summary>
        const float pressOpenSpeed = 1;//判定圆开启速度
        float curPressedTime = 0;//当前按下时间
        #endregion
        private bool _isInit;
        private bool _isAwake;
        private bool _isStart;
        private bool isMapEditor;
        private bool isUpdate;
        private Transform mTran;
        /// <summary>
        /// Adding the component to a new active GameObject runs Awake at once, so the camera pivot
        /// already exists when SetCenter places the view at grid (u, v).
        /// </summary>
        public static T CreateDetailMapMiniView<T>(int u, int v, DetailMiniMapWindow window)
            where T : DetailMapMiniView
        {
            GameObject go = new GameObject("detailMapminiView");
            T detailMiniMapView = (T)go.AddComponent(typeof(T));
            
            detailMiniMapView.mUIWindow = window;
            detailMiniMapView.SetCenter(u, v);
            return detailMiniMapView;
        }
        #region 获取地图三种缩放级别的宽高
        /// <summary>
        /// 获取地图三种缩放级别的宽度
        /// </summary>
        public float mapEnlargeXSize
        {
            get
            {
                // 200 world units times the zoom ratio, e.g. 140 at zoom -35 and 200 at -50.
                return 200f * scaleRatio;
            }
        }
        /// <summary>
        /// 获取地图三种缩放级别的高度
        /// </summary>
        public float mapEnlargeYSize
        {
            get
            {
                // 250 world units times the zoom ratio, e.g. 75 at zoom -15 and 250 at -50.
                return 250f * scaleRatio;
            }
        }
        #endregion
        #region 缩放属性
        /// <summary>
        /// 影响大地图切换缩放界面弹窗
        /// </summary>
        public MapZoomType ZoomType
        {
            get { return mZoomType; }
        }
        /// <summary>
        /// Band as last computed by UpdateScale; mLastZoomType keeps the band from before that call
        /// so a change can be detected.
        /// </summary>
        private MapZoomType mZoomType;
        private MapZoomType mLastZoomType;
        /// <summary>
        /// 缩放的基准点
        /// </summary>
        private Vector2 scalePoint;
        #endregion

        public Camera WorldCamera//地图相机
        {
            get
            {
                return mViewCamera;
            }
        }
        private Camera mViewCamera;

        /// <summary>
        /// 地图的缩放值
        /// </summary>
        public float MapZoom
        {
            set
            {
                // The setter ignores a missing camera, but the getter reads it directly and needs
                // AwakeInit to have run.
                if (mViewCamera != null)
                {
                    // Only the child camera moves in z while the pivot's x/y pans, so zoom and pan
                    // stay independent of each other.
                    mViewCamera.transform.localPosition = new Vector3(0, 0, value);
                }
            }
            get
            {
                return mViewCamera.transform.localPosition.z;
            }
        }
        /// <summary>
        /// 获得地图开始中心点
        /// </summary>
        public Vector2 showUV
        {
            get
            {
                // Rounded and clamped grid cell under the pivot with y flipped, computed the same
                // way as showU/showV in UpdateBaseData.
                Vector2 centerUV = DiamondToQuad(mViewCameraTran.transform.localPosition);
                return centerUV;
            }
        }

        #region 核心属性
        /// <summary>
        /// Pivot position and zoom from the last frame that changed; UpdateBaseData compares
        /// against them to skip work on still frames.
        /// </summary>
        Vector3 lastViewCameraPos;
        float lastMapZoom;
        Transform mViewCameraTran;
        Transform mItemTran;//地图shader
        Transform mResouceTran;//资源集合的节点
        Transform mTownTran;//城市的节点
        Transform mResRangeTran;//资源等级范围节点
        Transform mTagTran;//标记集合节点
        /// <summary>
        /// Town items keyed by their (u, v) grid cell, with at most one item per cell.
        /// </summary>
        Dictionary<Vector2, DetailMapItem> mItemDic;
        List<DetailMapTagItem> mTagList;//图标集合
        List<DetailMapResRangeItem> mResRangeList;
        List<long> initedFightEffectTown = new List<long>();
        /// <summary>
        /// Current zoom divided by the farthest zoom: 1 at -50, 0.7 at -35, 0.3 at -15.
        /// </summary>
        public float scaleRatio { get { return MapZoom / maxZoomValue; } }//当前缩放比
        /// <summary>
        /// Converts between world diamond positions and square grid coordinates; it is built from
        /// the tile size set in Awake.
        /// </summary>
        DiamondMapping dmCore;
        #endregion
        /// <summary>
        /// Grid cell under the view center, recomputed whenever the camera moves.
        /// </summary>
        private int showU;
        private int showV;
        #region 地图拖动属性
        private EventTrigger mTirgger;
        #endregion

        /// <summary>
        /// References to the model's town, area and guild member collections, taken in InitData;
        /// all lookups by id read through them.
        /// </summary>
        Dictionary<long, MiniMapTownData> mAllTownData;
        Dictionary<long,MiniMapAreaData> mAllAreaData;
        List<SociatyMemberData> mSociatyData;
        Vector2 selfUV;
        void Awake()
        {
            mTran = transform;
            // Tile size is 90/536 by 90/1072, about 0.168 by 0.084 world units, a 2:1 diamond. It
            // is written to the shared model before the mapping is built from it.
            DetailMapMiniModel.Instance.tileSize = new Vector2(defaultHalfScale / 536f, defaultHalfScale / 1072f);
            dmCore = new DiamondMapping(DetailMapMiniModel.Instance.tileSize);
            AwakeInit();
        }
        #region Awake初始化
        
        /// <summary>
        /// Creates an empty child of this object as a container and moves it after existing
        /// siblings; the ref parameter lets the caller's field receive it.
        /// </summary>
        private void InitPos(ref Transform _tran,string mName)
        {
            _tran = new GameObject(mName).transform;
            _tran.SetParent(mTran, false);
            _tran.SetAsLastSibling();
        }
        SpawnPool resSpawnPool;
        /// <summary>
        ///  程序循环初始化
        /// </summary>
        void AwakeInit()
        {
            // Camera setup runs only while no camera is set; later calls keep the existing camera
            // and only reset its zoom.
            if (mViewCamera == null)
            {
                mViewCameraTran = mTran.Find("CameraPos#");
                if (mViewCameraTran == null)
                {
                    mViewCameraTran = new GameObject("CameraPos").transform;
                    mViewCameraTran.SetParent(mTran, false);
                }

                var childTran = mViewCameraTran.Find("Camera");
                if (childTran == null)
                {
                    childTran = new GameObject("Camera").transform;
                    childTran.gameObject.AddComponent<Camera>();
                    childTran.SetParent(mViewCameraTran, false);
                }
                mViewCamera = childTran.GetComponent<Camera>();
                // Perspective projection makes the camera's z distance act as the zoom, and the
                // far plane of 220 covers the farthest distance of 50.
                mViewCamera.orthographic = false;
                mViewCamera.fieldOfView = UpdataResRange;
                mViewCamera.nearClipPlane = 0.01f;
                mViewCamera.farClipPlane = 220;

                // Only objects on the Default layer are drawn, and depth 41 orders this camera
                // after cameras with a lower depth.
                int layers = 1 << LayerMask.NameToLayer("Default");
                mViewCamera.cullingMask = layers;
                mViewCamera.depth = 41;
            }
            // Starts at -35 with the band marked Big. When Init's UpdateScale then sees -35, it
            // computes Medium (-35 >= -35), detects the change and runs CheckRange, SetTownState
            // and InitFightEffect.
            mViewCamera.transform.localPosition = new Vector3(0,0, BigToMeidum);
            mZoomType = MapZoomType.Big;
            if (null == mItemTran)
            {
                InitPos(ref mItemTran, "MiniMapPos#");
            }
            
            if (null == mResouceTran)
            {
                // The resource container is a spawn pool's transform, so every pooled map object
                // spawns under it.
                resSpawnPool = PoolManager.Pools.Create("ResoucePos#");
                mResouceTran = resSpawnPool.transform;
                mResouceTran.SetParent(mTran, false);
                mResouceTran.SetAsLastSibling();
            }
            if (null == mTownTran)
            {
                InitPos(ref mTownTran, "CityPos#");
            }
            if (null == mResRangeTran)
            {
                InitPos(ref mResRangeTran, "ResRangePos#");
            }
            if (null == mTagTran)
            {
                InitPos(ref mTagTran, "TagPos#");
            }
            InitData();
            _isAwake = true;

            #region 地图编辑器的初始化
            // Running in the editor with no server address switches to map editor mode: configs
            // are read from text files, and Init runs from the area import callback instead of
            // from Start.
            if (Application.isEditor && string.IsNullOrEmpty(PlayerModel.Ip))
            {
                isMapEditor = true;
                var jsonString = AorIO.ReadStringFormFile("Assets/Resources/Config/Game/Map/MapResourseConfig.txt");
                ConfigManager.Instance.ImportStrInfo<MapResourseConfig>(jsonString);
                jsonString = AorIO.ReadStringFormFile("Assets/Resources/Config/Game/Map/MapMiniSelectResouceConfig.txt");
                ConfigManager.Instance.ImportStrInfo<MapMiniSelectResouceConfig>(jsonString);
                jsonString = AorIO.ReadStringFormFile("Assets/Resources/Config/Game/Map/MapAreaResConfig.txt");
                ConfigManager.Instance.ImportStrInfo<MapAreaResConfig>(jsonString);
                jsonString = AorIO.ReadStringFormFile("Assets/Resources/Config/Game/Map/MapAreaTownConfig.txt");
                ConfigManager.Instance.ImportStrInfo<MapAreaTownConfig>(jsonString);
                jsonString = AorIO.ReadStringFormFile("Assets/Resources/Config/Game/Map/MapTagIconConfig.txt");
                ConfigManager.Instance.ImportStrInfo<MapTagIconConfig>(jsonString);
                jsonString = AorIO.ReadStringFormFile("Assets/Resources/Config/Game/Map/MiniMapDetailConfig.txt");
                ConfigManager.Instance.ImportStrInfo<MiniMapDetailConfig>(jsonString);
                jsonString = AorIO.ReadStringFormFile("Assets/Resources/Config/Game/Map/MapAreaConfig.txt");
                ConfigManager.Instance.ImportStrInfo<MapAreaConfig>(jsonString);
                jsonString = AorIO.ReadStringFormFile("Assets/Resources/Config/Game/Map/TileMapDataConfig.txt");
                ConfigManager.Instance.ImportStrInfo<TileMapDataConfig>(jsonString);
                MapModel.Instance.ImportMapAreaData(() => Init());
            }
            else
            {
                isMapEditor = false;
            }
            #endregion
        }
        /// <summary>
        /// The collections are copied as references, so later changes in the models show here;
        /// selfUV is a value copy taken at this moment.
        /// </summary>
        private void InitData()
        {
            mAllTownData = MapTownModel.Instance.TownDataS;
            mAllAreaData = MapTownModel.Instance.AreaDataS;
            mSociatyData = SociatySystemModel.Inst.MySociatyData.MemberList;
            selfUV = MapModel.Instance.myCityMapPos;
        }
        #endregion
        #region 初始化
        /// <summary>
        /// 初始化地图触发事件
        /// </summary>
        /// <param name="tirgger"></param>
        public void Initialization(EventTrigger tirgger)
        {
            // Replacing the trigger list drops any earlier entries before the six map handlers are
            // added.
            mTirgger = tirgger;
            mTirgger.triggers = new List<EventTrigger.Entry>();
            GameUtils.AddUnityEvent(tirgger, EventTriggerType.Scroll, OnScrollMouse);
            GameUtils.AddUnityEvent(tirgger, EventTriggerType.PointerDown, OnPointerDown);
            GameUtils.AddUnityEvent(tirgger, EventTriggerType.PointerUp, OnPointerUp);
            GameUtils.AddUnityEvent(tirgger, EventTriggerType.BeginDrag, OnBeginDrag);
            GameUtils.AddUnityEvent(tirgger, EventTriggerType.Drag, OnDrag);
            GameUtils.AddUnityEvent(tirgger, EventTriggerType.EndDrag, OnEndDrag);
        }
        /// <summary>
        /// 增加触发事件
        /// </summary>
        void InitEvent()
        {
            // Registered in Start only outside editor mode and removed in OnDestroy under the same
            // condition, so the two calls stay paired.
            Main.Inst.GlobalEvent.AddEvent((Enum)eName.OnMiniMapSetCenter, SetCenter);
            Main.Inst.GlobalEvent.AddEvent((Enum)eName.DetailMapSetShowRes, SetResRange);
            Main.Inst.GlobalEvent.AddEvent((Enum)eName.DetailMapSetState, SetState);
            Main.Inst.GlobalEvent.AddEvent((Enum)eName.OnRefreshDetailMapInfluence, OnRefreshInfluence);
        }
        /// <summary>
        /// 移除触发事件
        /// </summary>
        void RemoveEvent()
        {
            Main.Inst.GlobalEvent.RemoveEvent((Enum)eName.OnMiniMapSetCenter, SetCenter);
            Main.Inst.GlobalEvent.RemoveEvent((Enum)eName.DetailMapSetShowRes, SetResRange);
            Main.Inst.GlobalEvent.RemoveEvent((Enum)eName.DetailMapSetState, SetState);
            Main.Inst.GlobalEvent.RemoveEvent((Enum)eName.OnRefreshDetailMapInfluence, OnRefreshInfluence);
        }
        #region 相机的拖动缩放
        void OnScrollMouse(BaseEventData data)
        {
            var tData = (PointerEventData)data;
            // Zoom pivots around the pointer; a scroll of +1 moves zoom from -30 to -29, which is
            // closer.
            scalePoint = tData.position;
            SetMapScale(MapZoom + tData.scrollDelta.y / 1);
        }
        private bool isClick = false;
        void OnPointerDown(BaseEventData data)
        {
            var pointerData = (data as PointerEventData);

            pointerData.Use();
            // Only presses that land on the trigger's own object count, and a third simultaneous
            // pointer is ignored, so points never holds more than two.
            if (pointerData.pointerEnter == mTirgger.gameObject)
            {
                if (points.Count >= 2)
                {
                    return;
                }
                points.Add(pointerData);
                // A click is possible only when this is the sole pointer; a second finger turns
                // the gesture into a pinch.
                isClick = points.Count == 1;
                isOnMapMouseDown = true;
            }
        }
        void OnPointerUp(BaseEventData data)
        {
            var pointerData = (data as PointerEventData);
            pointerData.Use();
            points.Remove(pointerData);

            // A click needs all of the following: a single-pointer gesture not cancelled by a drag
            // or long press, no pointer still down, at least ClickTime since the last accepted
            // click, and normal mode.
            if (isClick)
            {
                if (points.Count == 0 && (Time.realtimeSinceStartup - lastClickTime) >= ClickTime)
                {
                    if (!isMapEditor)
                    {
                        OnClickMap(pointerData.position);
                        lastClickTime = Time.realtimeSinceStartup;
                    }
                }
            }
            // Release always ends both click and press tracking, even for pointers that were never
            // in the list.
            isClick = false;
            isOnMapMouseDown = false;
        }
        void OnClickMap(Vector2 position)
        {
            // The distance from the camera to the z = 0 map plane is -MapZoom, so this finds the
            // world point on the map under the pointer.
            Vector3 screenToWorldPoint = WorldCamera.ScreenToWorldPoint(new Vector3(position.x, position.y, -WorldCamera.transform.localPosition.z));
            Vector2 quadPos = dmCore.DiamondToQuad(new Vector2(screenToWorldPoint.x, screenToWorldPoint.y));
            // Grid y is the negated quad y; positions outside 0..1000 on either axis are ignored.
            if (InRange(quadPos.x, 1000, 0) && InRange(-quadPos.y, 1000, 0))
            {
                int x = Mathf.Clamp(Mathf.RoundToInt(quadPos.x), 0, 1000);
                int y = Mathf.Clamp(-Mathf.RoundToInt(quadPos.y), 0, 1000);
                MapAreaConfig aCfg = MapModel.Instance.GetAreaForUV(x, y);
                bool isFindTown = false;
                string townName = string.Empty;
                if (aCfg != null)
                {
                    for (int i = 0; i < aCfg.ContainTown.Length; i++)
                    {
                        // Every town id the area lists must be a key of the town data. In the Big
                        // band only capitals can be picked.
                        MiniMapTownData townData = mAllTownData[aCfg.ContainTown[i]];
                        if (mZoomType != MapZoomType.Big || townData.config.IsCapital)
                        {
                            // Snap reach in grid cells: 8 for small towns, 10 for medium towns, 12
                            // for all others.
                            var atr = townData.TownScopeType == TownScopeType.SmallTown ? 8.0f : townData.TownScopeType == TownScopeType.MediumTown ? 10.0f : 12.0f;
                            if (IsInPositionNear(new Vector2(townData.config.UVCoord[0], townData.config.UVCoord[1]), new Vector2((float)x, (float)y), atr))
                            {
                                // A hit replaces the clicked cell with the town's own cell, so the
                                // jump targets the town.
                                x = townData.config.UVCoord[0];
                                y = townData.config.UVCoord[1];
                                isFindTown = true;
                                townName = townData.config.name;
                                break;
                            }
                        }
                    }
                }
                // The popup shows either the coordinates or the town name, and confirming it jumps
                // the main map to (x, y).
                string tip = !isFindTown ? Lang.get("DetailMapWindow_Desc2", x, y) : Lang.get("DetailMapWindow_Desc3", townName);
                PopViewManager.Instance.ShowConfirmView(tip, Lang.get("Common_Title"), "", new CallBack<object[]>(args =>
                {
                    FunctionGuide.Instance.GuideMapView_Pos(x, y, null, MapJumpType.JustShowSelect);
                }));
            }
        }
        /// <summary>
        /// 以辐射状查询 
        /// </summary>
        /// <param name="_OriginPosition">基点位置</param>
        /// <param name="_ComparePosition">被预测的点位置</param>
        /// <param name="NearThreashold">预测阈值</param>
        /// <returns>_ComparePosition是否位于_OriginPosition周围Threashold内</returns>
        private bool IsInPositionNear(Vector2 _OriginPosition, Vector2 _ComparePosition, float _NearThreashold)
        {
            // Tests an axis-aligned square, not a circle. Origin (100, 200) with threshold 8
            // accepts x 92..108 and y 192..208, edges included, so corners about 11.3 away still
            // match.
            float min_x = _OriginPosition.x - _NearThreashold;
            float min_y = _OriginPosition.y - _NearThreashold;
            float max_x = _OriginPosition.x + _NearThreashold;
            float max_y = _OriginPosition.y + _NearThreashold;
            if (_ComparePosition.x < min_x || _ComparePosition.x > max_x)
                return false;
            if (_ComparePosition.y < min_y || _ComparePosition.y > max_y)
                return false;
            return true;
        }
        void OnBeginDrag(BaseEventData data)
        {
            // Any drag cancels a pending click.
            isClick = false;
        }
        void OnDrag(BaseEventData data)
        {
            // Dragging also stops the long-press timer.
            isOnMapMouseDown = false;
            var pointerData = (data as PointerEventData);
            var touchSort = points.FirstOrDefault(item => item == pointerData);

            if (touchSort != null)
            {
                if (points.Count >= 2)
                {
                    var newPointDis = MathUtils.GetDistance(points[0].position, points[1].position);
                    // The pinch compares the current finger distance with the distance at press
                    // time; press points that coincide give no basis and are skipped.
                    var lastPointDis = MathUtils.GetDistance(points[0].pressPosition, points[1].pressPosition);
                    if (lastPointDis <= 0)
                    {
                        return;
                    }

                    scalePoint = Vector2.Lerp(points[0].position, points[1].position, .5f);
                    // The change is the distance gain divided by the screen width. Fingers pressed
                    // 200 px apart and now 400 apart on a 1000 px screen give -0.2, so zoom rises
                    // by 0.2 toward -15. Press positions stay fixed, so each drag event adds the
                    // full gain since the press to the current zoom.
                    SetMapScale(MapZoom - (lastPointDis - newPointDis) / Screen.width);
                }
                else
                {
                    // A single pointer pans by its per-event pixel delta.
                    SetMapPosition(pointerData.delta);
                }
            }
            data.Use();
        }
        void OnEndDrag(BaseEventData data)
        {
            var pointerData = (data as PointerEventData);
            // With no tracked pointer left, the final delta is applied once more as a pan; with
            // one pointer left, the list is emptied.
            if (points.Count == 0)
            {
                SetMapPosition((pointerData).delta);
            }
            if (points.Count == 1)
            {
                points.Clear();
            }
        }
        /// <summary>
        /// 改变地图位置
        /// </summary>
        /// <param name="delta"></param>
        void SetMapPosition(Vector3 delta)
        {
            // Deltas are truncated to whole pixels before moving.
            CameraMoveByPixel((int)delta.x, (int)delta.y);
        }
        /// <summary>
        /// 移动相机  参数 屏幕挪动点
        /// </summary>
        public void CameraMoveByPixel(int x, int y)
        {
            if (mViewCamera != null)
            {
                // Projects the screen center, shifted against the drag, at depth
                // dragSpeed*scaleRatio (40 at zoom -50, 12 at -15). Its offset from the camera is
                // the world move, so the map follows the finger and moves more per pixel when
                // zoomed out.
                var deltaWorld = mViewCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2f - x, Screen.height / 2f - y, dragSpeed*scaleRatio));
                var delta = deltaWorld - mViewCamera.transform.position;
                // Z is zeroed so panning never changes the zoom.
                delta = new Vector3(delta.x, delta.y, 0);
                mViewCameraTran.transform.localPosition += delta;
            }
        }
        /// <summary>
        /// 缩放相机   参数 屏幕中缩放点，缩放值
        /// </summary>
        public void CameraZoomByScreenPoint(Vector2 screenPoint, float zoom)
        {
            if (mViewCamera != null && MapZoom != zoom)
            {
                // The world point under the screen point is found before and after the zoom
                // change. The pivot then moves back by their difference, which keeps that point
                // under the pointer.
                var worldPoint = WorldCamera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y,-WorldCamera.transform.localPosition.z));
                
                MapZoom = zoom;
                var newPos = WorldCamera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, -WorldCamera.transform.localPosition.z));
                var localFix = new Vector3(newPos.x - worldPoint.x, newPos.y - worldPoint.y, 0);
                mViewCameraTran.transform.localPosition -= localFix;
            }
        }
        /// <summary>
        /// 地图边界检查
        /// </summary>
        void BoundsCheck()
        {
            
            // Half the visible width and height at the map plane, at distance |MapZoom| from the
            // camera.
            var spriteSize = CameraUtils.GetCornerHalfSize(WorldCamera, Mathf.Abs(MapZoom));
            var spriteWithHalf = spriteSize.x;
            var spriteHeightHalf = spriteSize.y;

            // The bounds shrink by the half size, so the view's edge rather than its center stays
            // inside: a half width of 30 lets x range from 11 to 150.
            var leftValue = leftWorldValue + spriteWithHalf;
            var rightValue = rightWorldValue - spriteWithHalf;
            var topValue = topWorldValue - spriteHeightHalf;
            var bottomValue = bottomWorldValue + spriteHeightHalf;
            var clampPos = new Vector2(Mathf.Clamp(mViewCameraTran.localPosition.x, leftValue, rightValue), Mathf.Clamp(mViewCameraTran.localPosition.y, bottomValue, topValue));
            // Also resets the pivot's z to 0, which SetCenter relies on after writing -1.
            mViewCameraTran.transform.localPosition = new Vector3(clampPos.x, clampPos.y, 0);
        }
        /// <summary>
        /// 设置地图缩放
        /// </summary>
        void SetMapScale(float _scale)
        {
            // Clamp arguments run (value, -50, -15) because the farthest zoom is the smaller
            // number.
            _scale = Mathf.Clamp(_scale, maxZoomValue, minZoomValue);
            CameraZoomByScreenPoint(scalePoint, _scale);
            // This overload also pushes the value to the window's slider. It zooms around
            // scalePoint, which the caller must set first.
            mUIWindow.SetSliderValue(_scale);
            UpdateScale();
        }
        /// <summary>
        /// 缩放到不同大小
        /// </summary>
        /// <param name="_scale">如果不是设置值，那么_scale就是地图当前level的一个margin</param>
        /// <param name="_scalePoint">缩放中心</param>
        /// <param name="isSet">是否为设置缩放值</param>
        public void SetMapScale(float _scale, Vector2 _scalePoint,bool isSet)
        {
            // Relative mode adds _scale to the current zoom, e.g. -30 plus 2 gives -28, while
            // absolute mode uses _scale as given. Either result is clamped, and unlike the
            // one-argument overload the slider is left unchanged.
            float zoom = 0;
            if (!isSet)
            {
                zoom = MapZoom;
                zoom += _scale;
            }
            else
            {
                zoom = _scale;
            }
            zoom = Mathf.Clamp(zoom, maxZoomValue, minZoomValue);
            CameraZoomByScreenPoint(_scalePoint, zoom);
            UpdateScale();
        }
        #endregion
       
        void Start()
        {
            // Normal mode registers global events and runs Init here; editor mode gets Init from
            // the area import callback in AwakeInit instead.
            if (!isMapEditor)
            {
                InitEvent();
            }
            _isStart = true;
            if (!isMapEditor)
            {
                Init();
            }
        }
        void OnDestroy()
        {
            if (!isMapEditor)
            {
                RemoveEvent();
            }
            // Releases loaded atlas assets and destroys the resource spawn pool; loads still in
            // flight check the pool for null when they finish.
            mAssetManager.ReleaseAllAsset();
            Destroy(resSpawnPool);
        }
        /// <summary>
        /// 全局初始化
        /// </summary>
        void Init()
        {
            // Init needs the camera and containers created by AwakeInit.
            if (!_isAwake)
                return;
            // Background, town and icon items later read their sprites and materials by name from
            // this manager's cache.
            mAssetManager.LoadAtlasAsset("Atlas/MiniMapWindow/RGBA/MiniMapWindow_RGBA", "Atlas/MiniMapWindow/RGBA/MiniMapWindowMat");
            mAssetManager.LoadAtlasAsset("Atlas/MiniMapIcon/RGBA/MiniMapIconPng_RGBA", "Atlas/MiniMapIcon/RGBA/MiniMapIconMat");
            _isInit = true;
            if (!isMapEditor)
            {
                InitTagIcon();
            }

            // UpdateScale sets the first band and, through the band change, creates towns and
            // fight effects. CheckRange then loads the background pieces if that has not happened
            // yet.
            UpdateScale();
            CheckRange();

            LoadMapBgItem(mItemTran);

            if (DetailMapMiniModel.Instance.IsShowRes)
            {
                SetResRangeState(true);
            }
        }

        #endregion

        #region 大小地图的配置
        private bool isInitRange = false;
        /// <summary>
        /// Spawns one background piece from the pool (up to 60 instances), names it by config id
        /// and sets it up with the sprite and material cached under _spName.
        /// </summary>
        void LoadMapBackItem(Transform parent, MiniMapDetailConfig miniConfig, string _spName, int _order)
        {
            CreateResObj("TSUprefabs/MiniMapWindow/detaileMapBackItem", (go) =>
            {
                DetailMapMiniBack backItem = go.GetComponent<DetailMapMiniBack>();
                if (null == backItem)
                {
                    backItem = go.AddComponent<DetailMapMiniBack>();
                }
                go.transform.SetParent(parent, false);
                go.name = miniConfig.id.ToString();
                backItem.InitConfig(miniConfig);
           
                // Pieces with an id of at most 100 look up the area under their own position, with
                // grid y flipped, and show its influence; this needs InitConfig to have placed the
                // piece first.
                if (miniConfig.id <= 100)
                {
                  
                    Vector2 quadPos = dmCore.DiamondToQuad(new Vector2(backItem.transform.localPosition.x, backItem.transform.localPosition.y));
                    var aid = MapModel.Instance.GetAreaIdForUV((int)quadPos.x, (int)(-quadPos.y));
                    backItem.m_AreaData = MapTownModel.Instance.AreaDataS[aid];
                    backItem.OnRefreshInfluence(true);
                }
                var sprite = mAssetManager.GetSpriteInCache(_spName);
                var mat = mAssetManager.GetSpriteMatInCache(_spName);
                backItem.Init(sprite, _order, this, mat);
                if (miniConfig.id <= 100)
                {
                    influenceBackList.Add(backItem);
                }
            }, ELoadType.Default, 60);
        }
        /// <summary>
        /// The full map background comes from a pool limited to one instance.
        /// </summary>
        void LoadMapBgItem(Transform parent)
        {
            CreateResObj("TSUprefabs/MiniMapWindow/detailMapBgItem", (go) =>
            {
                go.transform.SetParent(parent, false);
            }, ELoadType.Default, 1);
        }
        /// <summary>
        /// 检查范围
        /// </summary>
        private void CheckRange()
        {
            // Runs only once: after the first call, the flag makes later calls from UpdateScale
            // and from every camera change in UpdateFunc return at once.
            if (isInitRange) {
                return;
            }
            isInitRange = true;
            if (influenceBackList == null)
            {
                influenceBackList = new List<DetailMapMiniBack>();
            }
            // Loads one background piece per MiniMapDetailConfig entry, each using its id as
            // sprite name and order 1.
            var smallList = ConfigManager.Instance.GetConfigSidDic<MiniMapDetailConfig>();
            for (int i = 0; i < smallList.Length; i++)
            {
                var smallMini = ConfigManager.Instance.GetConfigFromDic<MiniMapDetailConfig>(smallList[i]);
                LoadMapBackItem(mItemTran, smallMini,smallMini.id.ToString(),1);
            }
        }

        
        #endregion
        void Update()
        {
            // A camera change found by UpdateBaseData triggers UpdateFunc once on the same frame.
            // Long-press handling runs every frame outside editor mode.
            UpdateBaseData();

            if (isUpdate)
            {
                UpdateFunc();
                isUpdate = false;
            }
            if (!isMapEditor)
            {
                TriggerPress();
            }
        }
        void TriggerPress()
        {
            if (isOnMapMouseDown)
            {
                if (!isHasTriggerPress)
                {
                    // Hold time grows with frame time, and at 0.2 s the press fires once.
                    curPressedTime += Time.deltaTime;
                    if (curPressedTime >= pressJudgeTime)
                    {
                        isHasTriggerPress = true;
                        // Reads the first tracked pointer, which OnPointerDown adds before it sets
                        // the press flag.
                        Vector3 screenToWorldPoint = WorldCamera.ScreenToWorldPoint(new Vector3(points[0].position.x, points[0].position.y, -WorldCamera.transform.localPosition.z));
                        Vector2 quadPos = dmCore.DiamondToQuad(new Vector2(screenToWorldPoint.x, screenToWorldPoint.y));
                        if (InRange(quadPos.x, 1000, 0) && InRange(-quadPos.y, 1000, 0))
                        {
                            int x = Mathf.Clamp(Mathf.RoundToInt(quadPos.x), 0, 1000);
                            int y = Mathf.Clamp(-Mathf.RoundToInt(quadPos.y), 0, 1000);
                            int areaId = MapModel.Instance.GetAreaIdForUV(x, y);
                            // The window gets the screen point and the area id under it. Removing
                            // the pointer and clearing isClick keep the later release from also
                            // counting as a click.
                            mUIWindow.InitPressJudg(points[0].position, areaId);
                            points.RemoveAt(0);
                            isClick = false;
                        }
                        else
                        {
                            // Outside the grid the timer restarts, so the check repeats after
                            // another 0.2 s of holding.
                            curPressedTime = 0;
                            isHasTriggerPress = false;
                        }
                    }
                }
                else
                {
                    // After the press fires, the window's circle grows by pressOpenSpeed per
                    // second.
                    mUIWindow.AddPress(pressOpenSpeed * Time.deltaTime);
                }
            }
            else
            {
                // Called on every frame while nothing is pressed.
                mUIWindow.HideCircle();
            }
        }
        /// <summary>
        /// Passing true marks the press as held and already fired, so TriggerPress goes straight to
        /// growing the circle; passing false clears both flags. Either way the hold timer restarts.
        /// </summary>
        public void SetTriggerPress(bool _state)
        {
            isOnMapMouseDown = _state;
            isHasTriggerPress = _state;
            curPressedTime = 0;
        }
        public void UpdateBaseData()
        {
            // Exact comparison with the stored values, so any change, however small, runs the
            // update.
            if (lastViewCameraPos == mViewCameraTran.localPosition && lastMapZoom == MapZoom)
            {
                return;
            }
            // Clamping runs before the values are stored, so a clamped position becomes the
            // reference and the next frame does not redo the work.
            BoundsCheck();
            lastMapZoom = MapZoom;
            lastViewCameraPos = mViewCameraTran.localPosition;
            // The center cell is rounded, has y negated and is clamped to 0..1000.
            Vector2 showUV = dmCore.DiamondToQuad(new Vector2(mViewCameraTran.localPosition.x, mViewCameraTran.localPosition.y));
            showU = Mathf.Clamp(Mathf.RoundToInt(showUV.x), 0, 1000);
            showV = Mathf.Clamp(-Mathf.RoundToInt(showUV.y), 0, 1000);
            isUpdate = true;
            
        }
        /// <summary>
        /// 数据更新
        /// </summary>
        private void UpdateScale()
        {
            // In editor mode the band never changes, so towns and effects are not rebuilt by
            // zooming.
            if (isMapEditor)
            {
                return;
            }
            mLastZoomType = mZoomType;
            if (MapZoom >= MediumToSmall)
            {
                mZoomType = MapZoomType.Small;
            }
            else if (MapZoom >= BigToMeidum)
            {
                mZoomType = MapZoomType.Medium;
            }
            else
            {
                mZoomType = MapZoomType.Big;
            }
            // Only a band change rebuilds towns and effects; zooming within a band does nothing
            // more here.
            if (mLastZoomType != mZoomType)
            {
                CheckRange();
                SetTownState();
                InitFightEffect(mUIWindow.AllFightCityIDs);
            }
        }
        /// <summary>
        /// 改变城市状态
        /// </summary>
        private void SetTownState()
        {
            // Big hides ordinary towns, while Medium and Small create them once if needed and then
            // show them. Area towns are not touched here.
            switch (mZoomType)
            {
                case MapZoomType.Big:
                    SetSmallTownState(false);
                    break;
                case MapZoomType.Medium:
                    SetSmallTown(true);
                    break;
                case MapZoomType.Small:
                    SetSmallTown(true);
                    break;
            }
        }
        /// <summary>
        /// 范围比较
        /// </summary>
        bool InRange(float value, float max, float min)
        {
            // Both ends are inclusive, so 0 and 1000 are in range.
            if (value <= max && value >= min)
                return true;
            return false;
        }
        /// <summary>
        /// 更新方法
        /// </summary>
        public void UpdateFunc()
        {
            // Until Init has finished, camera changes do not load background pieces.
            if (_isInit)
            {
                CheckRange();
            }
        }

        #region 初始化地图上城市
        public void SetSmallTown(bool _isState)
        {
            // Ordinary towns are created on first need; later calls only toggle their visibility.
            if (!isInitSmallTown)
            {
                InitMapTown(true);
            }
            SetSmallTownState(_isState);
        }

        public void SetCenter(int _x, int _y)
        {
            showU = _x;
            showV = _y;
            // Grid v is negated into quad y before conversion. BoundsCheck replaces the pivot's z
            // of -1 with 0 and pulls the center back inside the world bounds.
            Vector2 pos = dmCore.QuadToDiamond(new Vector2(showU, -showV));
            mViewCameraTran.transform.localPosition = new Vector3(pos.x, pos.y, -1);
            BoundsCheck();
        }
        #endregion

        #region 初始化地图上资源的范围框

        void InitResRange()
        {
            if (mResRangeList == null)
            {
                mResRangeList = new List<DetailMapResRangeItem>();
            }
            // Loads one range item per MapAreaResConfig entry, each asynchronously.
            var range = ConfigManager.Instance.GetConfigSidDic<MapAreaResConfig>();
            for (int i = 0; i < range.Length; i++)
            {
                var config = ConfigManager.Instance.GetConfigFromDic<MapAreaResConfig>(range[i]);
                LoadResRangeItem(config);
            }
        }
        void SetResRangeState(bool _state)
        {
            // Range items are created the first time their container has no children.
            if (mResRangeTran.childCount == 0)
            {
                InitResRange();
            }
            if (mResRangeList != null)
            {
                for (int i = 0; i < mResRangeList.Count; i++)
                {
                    if (mResRangeList[i] != null)
                    {
                        var item = mResRangeList[i];
                        // Show or Hide is called only when the item's current state differs.
                        if (_state)
                        {
                            if (!item.IsShow)
                            {
                                item.Show(true);
                            }
                        }
                        else
                        {
                            if (item.IsShow)
                            {
                                item.Hide(true);
                            }
                        }
                    }
                }
            }
            if (mResRangeItem != null)
            {
                for (int i = 0; i < mResRangeItem.Count; i++)
                {
                    if (mResRangeItem[i] != null)
                    {
                        var item = mResRangeItem[i];
                        // Float items for resource points follow the same state through SetActive.
                        item.gameObject.SetActive(_state);
                    }
                }
            }
        }

        void OnRefreshAllInfluence(bool _state)
        {
            for (int i = 0; i < influenceBackList.Count; i++)
            {
                var item = influenceBackList[i];
                item.OnRefreshInfluence(_state);
            }
        }
        void LoadResRangeItem(MapAreaResConfig _config)
        {
            ResourceTool.CreatObj("TSUprefabs/MiniMapWindow/detailMapResRangeItem", (go) =>
            {
                DetailMapResRangeItem item = go.GetComponent<DetailMapResRangeItem>();
                if (null == item)
                {
                    item = go.AddComponent<DetailMapResRangeItem>();
                }
                go.transform.SetParent(mResRangeTran, false);
                go.name = (_config.id + 1).ToString();
                int levelMax = _config.max;
                // The radius is the config's max level divided by 47.5, e.g. a max of 95 gives a
                // radius of 2.
                float radius = levelMax / 47.5f;
                Color formate = UIUtils.SexadecimalToColorAlpha(_config.resColor);
                // Every range item is centered on the map's middle cell, (uLength/2, uLength/2) in
                // grid terms, and is sorted at id + 100.
                Vector3 pos = dmCore.QuadToDiamond(new Vector2(DetailMapMiniModel.Instance.uLength / 2, -DetailMapMiniModel.Instance.uLength / 2));
                item.Init(pos, radius, new Vector2(256, 128), formate, (int)_config.id + 100);
                // Each range also gets a tag at its icon cell, and that tag's float item joins
                // mResRangeItem so SetResRangeState toggles it too.
                InitTagItem(mTagTran, _config.iconUV[0], _config.iconUV[1], "ResPointEffect", DetailMapFloatType.ResPointEffect, (_floatItem) =>
                {
                    mResRangeItem.Add(mUIWindow.CreateFloatItem(_config.iconUV[0], _config.iconUV[1], DetailMapFloatType.ResPointEffect, _floatItem, _config));
                });
                mResRangeList.Add(item);
            }, ELoadType.Default);
        }
        #endregion

        /// <summary>
        /// args[0] must be a Vector2 of grid coordinates, with fractions truncated; otherwise this
        /// matches the public SetCenter.
        /// </summary>
        private void SetCenter(object[] args)
        {
            var position = (Vector2)args[0];
            showU = (int)position.x;
            showV = (int)position.y;
            Vector2 pos = dmCore.QuadToDiamond(new Vector2(showU, -showV));
            mViewCameraTran.transform.localPosition = new Vector3(pos.x, pos.y, -1);
            BoundsCheck();
        }
        private void SetResRange(object[] args)
        {
            // args[0] must be a bool, and true shows the resource ranges.
            var state = (bool)args[0];
            SetResRangeState(state);
        }
        private void SetState(object[] args)
        {
            var state = (bool)args[0];
            SetState(state);
        }
        void OnRefreshInfluence(object[] args)
        {
            var state = (bool)args[0];
           OnRefreshAllInfluence(state);
        }

        /// <summary>
        /// Turning this off stops the camera from rendering and hides the window's float items in
        /// the same step.
        /// </summary>
        void SetState(bool _state)
        {
            WorldCamera.enabled = _state;
            mUIWindow.SetFloatItemState(_state);
        }
        /// <summary>
        /// 坐标转换
        /// </summary>
        private Vector2 DiamondToQuad(Vector3 worldPos)
        {
            // For example, quad (12.6, -40.4) becomes grid (13, 40).
            Vector3 quadPos = dmCore.DiamondToQuad(new Vector2(worldPos.x, worldPos.y));
            quadPos.x = Mathf.Clamp(Mathf.RoundToInt(quadPos.x), 0, 1000);
            quadPos.y = Mathf.Clamp(-Mathf.RoundToInt(quadPos.y), 0, 1000);
            return new Vector2(quadPos.x, quadPos.y);
        }
        /// <summary>
        /// Changes only town-type items that are not area towns, each of which must be a
        /// DetailMapTownItem. The values are copied into an array before iterating.
        /// </summary>
        void SetSmallTownState(bool _state)
        {
            if (mItemDic != null)
            {
                DetailMapItem[] smallItems = new DetailMapItem[mItemDic.Count];
                mItemDic.Values.CopyTo(smallItems, 0);
                for (int i = 0; i < smallItems.Length; i++)
                {
                    if (smallItems[i] != null && TileMapData.IsMapTown(smallItems[i].type))
                    {
                        DetailMapTownItem _item = smallItems[i] as DetailMapTownItem;
                        if (!_item.IsAreaTown)
                        {
                            if (_state)
                            {
                                if (!smallItems[i].IsShow)
                                {
                                    smallItems[i].Show(true);
                                }
                            }
                            else
                            {
                                if (smallItems[i].IsShow)
                                {
                                    smallItems[i].Hide(true);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Without isInitSmall, only area towns pass the filters; with it, ordinary towns pass,
        /// plus area towns not yet created. A first call with false creates the area towns, a later
        /// call with true adds only the ordinary ones, and once both flags are set every call
        /// returns at once.
        /// </summary>
        public void InitMapTown(bool isInitSmall=false)
        {
            if (isInitCapitalTown && isInitSmallTown)
                return;
            if (!isMapEditor)
            {
                // Normal mode walks the live town data, while editor mode walks the
                // MapAreaTownConfig table.
                var allTownData = new List<MiniMapTownData>(mAllTownData.Values);
                for (int i = 0; i < allTownData.Count; i++)
                {
                    var data = allTownData[i];
                    if (isInitSmall || data.config.IsAreaTown)
                        if (!isInitCapitalTown || !data.config.IsAreaTown)
                        {
                            InitMapTownItem(data.config, data.config.UVCoord[0], data.config.UVCoord[1]);
                        }
                }
            }
            else
            {
                var townList = ConfigManager.Instance.GetConfigSidDic<MapAreaTownConfig>();
                for (int i = 0; i < townList.Length; i++)
                {
                    var config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(townList[i]);
                    if (isInitSmall || config.IsAreaTown)
                        if (!isInitCapitalTown || !config.IsAreaTown)
                        {
                            InitMapTownItem(config, config.UVCoord[0], config.UVCoord[1]);
                        }
                }
            }
            // Area towns count as created after any call, and ordinary towns only after a call
            // with isInitSmall.
            isInitCapitalTown = true;
            if (isInitSmall)
            {
                isInitSmallTown = true;
            }
        }
        
      
        private bool isInitCapitalTown = false;
        private bool isInitSmallTown = false;
        void InitMapTownItem(MapAreaTownConfig _config, int _u, int _v)
        {
            // A cell that already holds an item is skipped at request time. The dictionary write
            // after spawning overwrites the cell if it was filled in the meantime.
            if (mItemDic == null)
            {
                mItemDic = new Dictionary<Vector2, DetailMapItem>();
            }
            Vector2 _pos = new Vector2(_u, _v);
            if (mItemDic.ContainsKey(_pos))
            {
                return;
            }
            CreateResObj("TSUprefabs/MiniMapWindow/detaileMapTownItem", (go) =>
            {
                go.name = _config.id.ToString();
                var item = go.GetComponent<DetailMapTownItem>();
                
                if (null == item)
                {
                    item = go.AddComponent<DetailMapTownItem>();
                }
                // The item is offset by half its type value on each grid axis: type 2 at (100,
                // 200) is drawn at grid (101, 199), which is quad (101, -199).
                Vector2 _uv = new Vector2(_u + _config.type * .5f, _v - _config.type * .5f);
                Vector3 wPos = dmCore.QuadToDiamond(new Vector2(_uv.x, -_uv.y));
                var sprite = mAssetManager.GetSpriteInCache(_config.mapShowType.ToString());
                var mat = mAssetManager.GetSpriteMatInCache(_config.mapShowType.ToString());
                item.Init(_config, wPos, sprite, mat, new Vector2(_u, _v), this);
                go.transform.SetParent(mTownTran, false);

                if (mItemDic.ContainsKey(new Vector2(_u, _v)))
                {
                    mItemDic[new Vector2(_u, _v)] = item;
                }
                else
                {
                    mItemDic.Add(new Vector2(_u, _v), item);
                }
                // In editor mode, 5x5 towns get no level label.
                var areaTown = TileMapData.IsMapTown5x5(_config.mapShowType);
                item.SetFloatItem(mUIWindow.CreateFloatItem(_u, _v, MapModel.Instance.GetTypeForUV(_u, _v),(int)_config.id));
                var floatItem = item.GetFloatItem().GetComponent<DetailMapFloatItem>();
                if (!isMapEditor)
                {
                    // In normal mode the town's id must exist in the town data, and its level
                    // labels the float item.
                    var townData = mAllTownData[_config.id];
                    floatItem.SetTownLv(townData.Lv);
                }
                else if(!areaTown)
                {
                    floatItem.SetTownLv(_config.minlevel);
                }
                if (_config.mapShowType != (int)TileMapMissType.StaticWall)//是否为非障碍区
                {
                    // An area town is hidden and registered for the Big-band fire effect when it,
                    // or a town in its atkCondition list from index 1 on, is under attack. An
                    // ordinary town under attack registers for the effect shown at Medium and
                    // Small.
                    if (_config.IsAreaTown)//是一堆特殊的城池点
                    {
                        if (!mUIWindow.AllFightCityIDs.Contains(_config.id))//自己不是正在被攻击的城池
                        {
                            var isEffectTown = false;
                            for (int i = 1; i < _config.atkCondition.Length; i++)
                            {
                                var id = _config.atkCondition[i];
                                if (mUIWindow.AllFightCityIDs.Contains(id))//自己毗邻正在被攻击的城池
                                {
                                    isEffectTown = true;//自己是毗邻被攻击城池的城池
                                    break;
                                }
                            }
                            if (isEffectTown)
                            {
                                item.Show(false);//隐藏自己
                                // Dictionary.Add rejects a repeated id, so each town may register
                                // only once.
                                bigTownEffectDic.Add(_config.id, item);//添加自己到范围内毗邻城池
                                item.ShowFightEffect(mZoomType == MapZoomType.Big);
                            }
                        }
                        else
                        {
                            item.Show(false);
                            bigTownEffectDic.Add(_config.id, item);
                            item.ShowFightEffect(mZoomType == MapZoomType.Big && mUIWindow.AllFightCityIDs.Contains(_config.id));
                        }
                    }
                    else
                    {
                        if (mUIWindow.AllFightCityIDs.Contains(_config.id))
                        {
                            smallTownEffectDic.Add(_config.id, item);
                            item.ShowFightEffect(mZoomType != MapZoomType.Big && mUIWindow.AllFightCityIDs.Contains(_config.id));
                        }
                    }
                }
            });
        }
        /// <summary>
        ///标记Icon 只有自己和公会类型
        /// </summary>
        void InitTagIcon()
        {
            // Adds one tag for the player's own city and one per guild member other than the
            // player; members whose position is neither President nor Normal get no tag.
            InitTagItem(mTagTran, (int)selfUV.x, (int)selfUV.y, "self", DetailMapFloatType.Self, (item) =>
            {
                mUIWindow.CreateFloatItem((int)selfUV.x, (int)selfUV.y, DetailMapFloatType.Self, item);
            });
            for (int i = 0; i < mSociatyData.Count; i++)
            {
                if (mSociatyData[i].Uid == PlayerModel.Inst.Uid)
                {
                    continue;
                }

                // u and v are declared inside the loop, so each callback captures its own member's
                // cell.
                int u = (int)mSociatyData[i].Coord.x;
                int v = (int)mSociatyData[i].Coord.y;
                switch (mSociatyData[i].Position)
                {
                    case SociatyPositionType.President:
                        InitTagItem(mTagTran, u, v, "President", DetailMapFloatType.SociatyPresident, (item) => {
                            mUIWindow.CreateFloatItem(u, v, DetailMapFloatType.SociatyPresident, item);
                        });
                        break;
                    case SociatyPositionType.Normal:
                        InitTagItem(mTagTran, u, v, "Normal", DetailMapFloatType.SociatyNormal, (item) => {
                            mUIWindow.CreateFloatItem(u, v, DetailMapFloatType.SociatyNormal, item);
                        });
                        break;
                }
            }
        }

        #region 战火效果初始化
        Dictionary<long, DetailMapTownItem> smallTownEffectDic;//双地图共享，在大地图城池中为找点攻击城池（小地图），在小地图和中地图中地被攻击城池
        /// <summary>
        /// Area towns hidden for the fire effect, whose effect is shown in the Big band.
        /// </summary>
        Dictionary<long, DetailMapTownItem> bigTownEffectDic;
        /// <summary>
        /// Creates the effect collections on first use, then shows the set that matches the current
        /// band and hides the other set.
        /// </summary>
        public void InitFightEffect(List<long> fightCityList)
        {
            if (initedFightEffectTown == null)
            {
                initedFightEffectTown = new List<long>();
            }
            if (smallTownEffectDic == null)
            {
                smallTownEffectDic = new Dictionary<long, DetailMapTownItem>();
            }
            if (bigTownEffectDic == null)
            {
                bigTownEffectDic = new Dictionary<long, DetailMapTownItem>();
            }
            if(mZoomType == MapZoomType.Big)
            {
                SetSmallTownEffect(false);
                SetBigTownEffect(true);
            }
            else
            {
                SetSmallTownEffect(true);
                SetBigTownEffect(false);
            }
        }
        void SetSmallTownEffect(bool _state)
        {
            // Values are copied out first; the key count always equals the value count.
            DetailMapTownItem[] allTown = new DetailMapTownItem[smallTownEffectDic.Keys.Count];
            smallTownEffectDic.Values.CopyTo(allTown, 0);
            for (int i = 0; i < allTown.Length; i++)
            {
                DetailMapTownItem item = allTown[i];
                item.ShowFightEffect(_state);
            }
        }
        void SetBigTownEffect(bool _state)
        {
            long[] keyList = new long[bigTownEffectDic.Count];
            bigTownEffectDic.Keys.CopyTo(keyList, 0);
            for (int i = 0; i < keyList.Length; i++)
            {
                // Turning the effect on affects every registered town. Turning it off spares towns
                // that are themselves under attack, so their effect stays visible at Medium and
                // Small.
                if (_state||!mUIWindow.AllFightCityIDs.Contains(keyList[i]))
                {
                    bigTownEffectDic[keyList[i]].ShowFightEffect(_state);
                }
            }
        }
        #endregion

        void InitTagItem(Transform parent,int u, int v, string name, DetailMapFloatType type, CallBack<DetailMapTagItem> call)
        {
            // Tags are created through ResourceTool rather than the spawn pool.
            ResourceTool.CreatObj("TSUprefabs/MiniMapWindow/detailMapTagItem", (go) =>
            {
                DetailMapTagItem item = go.GetComponent<DetailMapTagItem>();
                if (null == item)
                {
                    item = go.AddComponent<DetailMapTagItem>();
                }
                Vector2 pos = dmCore.QuadToDiamond(new Vector2(u, -v));
                // Local position is set before SetParent with worldPositionStays false, which
                // keeps local values, so the tag lands at its cell within the parent.
                go.transform.localPosition = new Vector3(pos.x, pos.y, 0);
                item.Init(type, new Vector2(u, v));
                go.name = name;
                go.transform.SetParent(parent, false);
                if (mTagList == null)
                {
                    mTagList = new List<DetailMapTagItem>();
                }
                mTagList.Add(item);
                // The caller's callback runs only after the tag has been set up and listed.
                call.Invoke(item);
            }, ELoadType.Default);
        }

        /// <summary>
        /// Returns null for an empty cell; mItemDic exists only after the first town item has been
        /// requested.
        /// </summary>
        public DetailMapItem GetMapDatailItem(int u, int v)
        {
            var key = new Vector2(u, v);
            DetailMapItem _item = null;
            mItemDic.TryGetValue(key, out _item);
            return _item;
        }
        #region ResourceCache

        void CacheResObj(string resPath, ELoadType type, CallBack call, int maxPrefab = 300)
        {
            // Loads the prefab. If the pool was destroyed in the meantime, the asset is released
            // and the callback still runs, so the callback must check the pool itself.
            ResourceTool.LoadObj(resPath, (obj) =>
            {
                if (resSpawnPool == null)
                {
                    ResourceTool.ReleaseObj(resPath, null);
                    if (call != null)
                        call.Invoke();
                    return;
                }

                GameObject go = obj as GameObject;
                // The prefab is named after its path because CreateResObj checks for and spawns by
                // that same path.
                go.name = resPath;
                resSpawnPool.GenerateByPrefabPool(go, false, maxPrefab, 0, 1, false, 1, maxPrefab, true, null);
                if (call != null)
                    call.Invoke();
            }, type);
        }
        /// <summary>
        /// The first request for a path loads and registers the prefab, then spawns inside the load
        /// callback; later requests spawn at once. So call may run synchronously or later.
        /// </summary>
        void CreateResObj(string resPath, CallBack<GameObject> call, ELoadType type = ELoadType.Default, int maxPrefab = 300)
        {
            if (!resSpawnPool.prefabPools.ContainsKey(resPath))
            {
                CacheResObj(resPath, type, () =>
                {
                    if (resSpawnPool == null)
                        return;
                    call.Invoke(resSpawnPool.Spawn(resPath).gameObject);
                }, maxPrefab);
            }
            else
            {
                call.Invoke(resSpawnPool.Spawn(resPath).gameObject);
            }
        }
        #endregion
    }
}
