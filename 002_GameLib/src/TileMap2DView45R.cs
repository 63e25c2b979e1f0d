/*
 * Renders a diamond (45-degree) tile map around a movable camera rig, showing only the tiles and
 * background pieces near the camera and reusing their objects. Tile and terrain data live in
 * MapModel.Instance. This component imports a comma-separated layout string and binary map data,
 * builds the camera rig in Awake, and loads sprite, atlas and material assets once in init. After
 * that, each Update clamps the rig to the map, recomputes the camera's tile index and visible
 * quad, and redraws when the rig moved or zoom changed. Two coordinate spaces are used: logic UV,
 * from 0 to 999 on each axis, and view UV, which is logic UV plus MapEnlargeSize and is what tile
 * keys, positions and the visible quad use. Awake must run before init, binary data imported in
 * play mode before Start is held until Start, and drawing starts only once init has set _isInit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Set;
using HonorCore.Mathlib;
using HonorFore.Asset;
using HonorFore.Utils;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = System.Random;
using HonorFore.App;

namespace GameLib
{
    public class TileMap2DView45R : MonoBehaviour
    {
        /// <summary>
        /// Offset between logic UV and view UV: view = logic + 10 on both axes, so logic cell 0,0
        /// is view cell 10,10, and the view grid has a margin of 10 cells before logic cell 0.
        /// </summary>
        public const int MapEnlargeSize = 10;

        #region 地图缩放类型
        /// <summary>
        /// 进入地图缓存
        /// </summary>
        private bool mapEditorCacheIsEnd;

        private int editorCacheCount;
        /// <summary>
        /// 判断是否是编辑器模式
        /// </summary>
        private bool isMapTileEditor;

        /// <summary>
        /// 地表块的最小缩放
        /// </summary>
        private float mapBackMinSize;

        /// <summary>
        /// 地表块最大缩放
        /// </summary>
        private float mapBackMaxSize;

        /// <summary>
        /// buff的插值
        /// </summary>
        private float mapBuffSize;

        /// <summary>
        /// 随机种子
        /// </summary>
        private int mapBackRandomSeed;
        /// <summary>
        /// Created on the first read of TileSizeRandom and reused after that.
        /// </summary>
        private GameRandom mRandom;

        /// <summary>
        /// Orthographic size limits read from indexes 8 and 9 of the info string. The maximum is
        /// the divisor in MapZoom, so it must be non-zero whenever zoom is read.
        /// </summary>
        public float CameraMinOrghorgraphicSize;
        public float CameraMaxOrghorgraphicSize;

        
        /// <summary>
        /// 只计算Zoom等级
        /// </summary>
        public float MapBackMinSize
        {
            get
            {
                return mapBackMinSize;
            }
        }
     

        /// <summary>
        /// 只计算Zoom等级
        /// </summary>
        public float MapBackMaxSize
        {
            get
            {
                return mapBackMaxSize;
            }
        }

        /// <summary>
        /// 随机种子
        /// </summary>
        public int MapBackRandomSeed
        {
            get
            {
                return mapBackRandomSeed;
            }
        }

        /// <summary>
        /// 随机种子
        /// </summary>
        public GameRandom TileSizeRandom
        {
            get
            {
                if (mRandom == null)
                {
                    mRandom = new GameRandom();
                }
                return mRandom;
            }
        }

        /// <summary>
        /// 只计算Zoom等级
        /// </summary>
        public float CameraOrghorgraphicSize
        {
            // Reads the view camera directly, so AwakeInit must already have created or found it.
            get
            {
                return viewCamera.orthographicSize;
            }
        }

        /// <summary>
        /// Invoked from Update once per change of mShowType, after that frame's draw has finished.
        /// </summary>
        public System.Action ScaleTypeChangeCall;
        /// <summary>
        /// Show type seen on the previous Update. It starts at the enum's default value, so the
        /// first Update fires ScaleTypeChangeCall if the current type differs from that default.
        /// </summary>
        private TileMapZoomType mLastShowType;

        /// <summary>
        /// Derived from MapZoom on each read: zoom up to and including 0.8 is Normal, anything
        /// above is UIShow. With CameraMaxOrghorgraphicSize 10, orthographic size 8 gives Normal
        /// and size 9 gives UIShow.
        /// </summary>
        public TileMapZoomType mShowType
        {
            get
            {
                if (MapZoom <= 0.8f)
                {
                    return TileMapZoomType.Normal;
                }
                else
                {
                    return TileMapZoomType.UIShow;
                }
            }
        }

        public TileMapZoomType LastShowType
        {
            get
            {
                return mLastShowType;
            }
        }

        /// <summary>
        /// Zoom is the view camera's orthographic size divided by the configured maximum, so size 5
        /// with maximum 10 reads 0.5. Setting 0.5 writes size 5 to all three cameras, and setting
        /// it before the camera exists does nothing.
        /// </summary>
        [SerializeField]
        public float MapZoom
        {
            get
            {
                return CameraOrghorgraphicSize / CameraMaxOrghorgraphicSize;
            }
            set
            {
                if (_viewCamera != null)
                {
                    ChangeCameraOrthographicSize(CameraMaxOrghorgraphicSize * value);
                }
            }
        }

        /// <summary>
        /// Keeps both effect cameras at the view camera's orthographic size so effects line up with
        /// the map. All three cameras must already exist.
        /// </summary>
        public void ChangeCameraOrthographicSize(float size)
        {
            _viewCamera.orthographicSize = size;
            _effectCamera.orthographicSize = size;
            _effectCamera2.orthographicSize = size;
        }
        #endregion

        /// <summary>
        /// Not stored here: each read goes to MapModel.Instance, so edits made through this
        /// component and through MapModel act on the same data.
        /// </summary>
        public TileMapData tileData
        {
            get
            {
                return MapModel.Instance.TileMapData;
            }
        }

        [SerializeField] bool _keepNativePixels = false;
        /// <summary>
        /// A change calls init, which returns at once if the view is not awake or is already
        /// initialized. A change after init therefore only stores the flag.
        /// </summary>
        public bool keepNativePixels
        {
            get { return _keepNativePixels; }
            set
            {
                if (value != _keepNativePixels)
                {
                    _keepNativePixels = value;
                    init();
                }
            }
        }

        /// <summary>
        /// Base path under Resources, without extension. Awake and Start append -t2i.txt for the
        /// info string, and Start appends -t2d.txt for binary data. A non-empty value in the editor
        /// also switches on map-editor mode in Awake.
        /// </summary>
        [SerializeField] string _tileInfoPath;
        public string tileInfoPath { get { return _tileInfoPath; } }

        /// <summary>
        /// Resource directory whose sprites init loads in editor mode into spritesEditorCache,
        /// keyed by load index.
        /// </summary>
        [SerializeField] string _tileSpriteInfoPath;
        public string tileSpriteInfoPath { get { return _tileSpriteInfoPath; } }

        /// <summary>
        /// View-UV index of the tile under the camera rig. It is set in UpdateBaseData and clamped
        /// to 10..1019 on each axis.
        /// </summary>
        private int _indexU, _indexV;
        public int indexU
        {
            get { return _indexU; }
        }

        public int indexV
        {
            get { return _indexV; }
        }

        /// <summary>
        /// Logic index of the camera tile: view index 15 gives logic index 5.
        /// </summary>
        public int logicIndexU
        {
            get { return _indexU - MapEnlargeSize; }
        }

        public int logicIndexV
        {
            get { return _indexV - MapEnlargeSize; }
        }


        public Vector2 logicIndexVec
        {
            get { return new Vector2(logicIndexU, logicIndexV); }
        }


        /// <summary>
        /// Created by AwakeInit as a child named Line Root, placed at the origin and kept as the
        /// last sibling.
        /// </summary>
        private Transform _lineRoot;
        public Transform LineRoot { get { return _lineRoot; } }

        /// <summary>
        /// Rig transform the view camera hangs under. Moving it moves the camera, and its local
        /// position is what bounds checks and tile indices are computed from.
        /// </summary>
        private Transform _viewCameraPos;
        public Transform viewCameraPos { get { return _viewCameraPos; } }

        private Camera _viewCamera;
        public Camera viewCamera { get { return _viewCamera; } }

        private Camera _effectCamera;
        /// <summary>
        /// 特效摄像机1
        /// </summary>
        public Camera effectCamera { get { return _effectCamera; } }

        private Camera _effectCamera2;
        /// <summary>
        /// 特效摄像机2,放置UI特效
        /// </summary>
        public Camera effectCamera2 { get { return _effectCamera2; } }

        /// <summary>
        /// When set, DrawTile positions every tile but leaves non-water tiles otherwise untouched.
        /// </summary>
        [SerializeField]
        private bool waterEditor = false;

        public TileMap2dAssetManager AssetManager
        {
            get
            {
                return mAssetManager;
            }
        }

        /// <summary>
        /// Editor only: when set, init writes each MapAreaTownConfig entry into the tile data at
        /// its u, v.
        /// </summary>
        [SerializeField]
        private bool isShowTown = false;
        /// <summary>
        /// Filled only in editor mode by init's sprite load callback, keyed by the sprite's index
        /// as a string ("0", "1", ...).
        /// </summary>
        private Dictionary<string,Sprite> _spritesEditorCache;
        public Dictionary<string,Sprite> spritesEditorCache
        {
            get
            {
                return _spritesEditorCache;
            }
        }
        
        /// <summary>
        /// Background cell under the camera rig: the rig's local position divided by the background
        /// piece size and rounded. For example, x 25 over width 10.22 gives 2.
        /// </summary>
        private int _indexBGU, _indexBGV;
        /// <summary>
        /// Piece counts from UpdateBGMax: pieces per row, and total pieces to place.
        /// </summary>
        private int _bgItemMax, _bgItemUmax;
        // 地形数量
        private int terrainCount;

        // 地表背景大小
        private Vector2 _backgroundSize;
        // 地表背景缓存
        private List<GameObject> _bgItemCahe;

        /// <summary>
        /// World size of one tile, set by calculateTileSize from the design size. A design size of
        /// 256 by 128 at 100 pixels per unit gives 2.54 by 1.26.
        /// </summary>
        private Vector2 _tileSize;
        public int uBuffer { get { return _uBuffer; } }
        public int vBuffer { get { return _vBuffer; } }
        public Vector2 tileSize { get { return _tileSize; } }
        /// <summary>
        /// Logic map extent is fixed at 1000 cells on each axis. IsOutArea, the index clamps and
        /// the flat data index v * 1000 + u all rely on it.
        /// </summary>
        public int tileDataUMaxNum { get { return 1000; } }
        public int _tileDataVMaxNum { get { return 1000; } }

        /// <summary>
        /// Tiles currently shown, keyed by MapUtils.UVToInt of their view UV. DrawTiles adds
        /// entries and DespawnTiles removes them.
        /// </summary>
        protected Dictionary<int, TileShowInfo> _tileLivePool;
        /// <summary>
        /// Template that new tile objects are created from via AddChild. ImportTileObj sets it only
        /// the first time, and editor mode in init assigns one from a prefab.
        /// </summary>
        private GameObject mTileObj;
        /// <summary>
        /// Created alongside tilesGroup# on the first DrawTiles and given the mapEffect layer,
        /// which is the layer the effect cameras' culling masks select.
        /// </summary>
        private Transform _effectGroup;
        public Transform effectGroup { get { return _effectGroup; } }
        private Transform _effectGroup2;
        public Transform effectGroup2 { get { return _effectGroup2; } }

        private Transform _tilesGroup;
        private Transform _Background;


        /// <summary>
        /// Set at the end of AwakeInit. init and ImportTileBinaryData wait on it.
        /// </summary>
        public bool isAwaked = false;
        /// <summary>
        /// Set once init has done its first draw. It stops init from running twice and gates
        /// UpdateBaseData and UpdateDraw.
        /// </summary>
        private bool _isInit = false;
        /// <summary>
        /// 地图编辑辅助类
        /// </summary>
        private DiamondMapping _dmCore;

        /// <summary>
        /// Hidden tiles waiting for reuse. DespawnTiles pushes into it, and DrawTiles takes from it
        /// before creating new objects. AwakeInit replaces it with a fresh queue.
        /// </summary>
        private ArrayQueue<TileShowInfo> _tileDespawnPool = new ArrayQueue<TileShowInfo>(600);
        public bool isInit { get { return _isInit; } }
        public DiamondMapping dmCore { get { return _dmCore; } }

        private float _standOrthographicSize;
        private float _cache_orthographicSize;
        private float _cache_aspect;

        /// <summary>
        /// Subtracted from the world size of a tile and of a background piece, shrinking the step
        /// between neighbors by 0.02 units.
        /// </summary>
        public float FusionDistance = 0.02f;
        /// <summary>
        /// Pixels per world unit, used to turn design pixel sizes into world sizes.
        /// </summary>
        public float DefaultSpritePixelsPerUnit = 100f;
        public int DesignScreenHeightPixels = 720;

        /// <summary>
        /// Holds one deferred binary import when ImportTileBinaryData is called in play mode before
        /// Start. A later early call replaces the earlier one, and Start runs it once and then
        /// clears it.
        /// </summary>
        private CallBack onInitCallBack;
        /// <summary>
        /// True while a waitForAwakeAfterInit coroutine is pending, so repeated imports before
        /// Awake start only one.
        /// </summary>
        private bool _waitForAwakeAfterInitLock = false;

        private TileMap2dAssetManager mAssetManager = new TileMap2dAssetManager();
        #region 地图数据
        /// <summary>
        /// Defaults used until ImportInfoData overwrites them: extra background pieces per side,
        /// and the background design size in pixels.
        /// </summary>
        private int _bgUBuffer = 1;
        private int _bgVBuffer = 1;
        private Vector2 _designBGSize = new Vector2(1024, 1024);

        /// <summary>
        /// Extra tile columns and rows that UpdateDrawSpriteNum adds around the visible quad, and
        /// the tile design size in pixels.
        /// </summary>
        private int _uBuffer = 8;
        private int _vBuffer = 8;
        private Vector2 _designTileSize = new Vector2(256, 128);
        #endregion

        /// <summary>
        /// Created asynchronously by InitTileWeather, and refreshed by UpdateBaseData whenever the
        /// camera moves or zooms.
        /// </summary>
        private TileWeatherView _tileWeather;

        public CallBack onCameraPropertiesChanged;

        /// <summary>
        /// Set by UpdateBaseData when the rig moved or zoom changed. UpdateDraw clears it after
        /// redrawing.
        /// </summary>
        private bool _isBaseDataDirty;
        /// <summary>
        /// Rig position and zoom at the last redraw. UpdateBGMax and UpdateDrawSpriteNum skip work
        /// while zoom equals the stored value. Both start at zero, so the first count computation
        /// runs unless zoom is zero.
        /// </summary>
        private Vector3 _lastViewCameraPos;
        private float _lastViewMapZoom;

        #region 工具
        /// <summary>
        /// 生成一个tilemap组件并返回
        /// </summary>
        /// <typeparam name="T"></typeparam> 
        /// <param name="_tileObj">tile的mono对象，使用该对象生成Tile块</param>
        /// <returns></returns>
        public static T CreateTileMap2DView45R<T>(byte[] tileData, string infoData,GameObject _tileObj) where T : TileMap2DView45R
        {
            // AddComponent runs Awake immediately, so the view is awake before the imports. In
            // play mode Start has not run yet, so the binary import is deferred until Start. The
            // info string is imported first so that design sizes are in place before init.
            GameObject go = new GameObject("TileMap2DView45R");
            T result = (T)go.AddComponent(typeof(T));
            result.ImportInfoData(infoData);
            result.ImportTileBinaryData(tileData);
            result.ImportTileObj(_tileObj);
            return result;
        }

        /// <summary>
        /// 计算相机高度
        /// </summary>
        public float CameraZDistance
        {
            get
            {
                // Slant distance from rig to camera: local z divided by the cosine of the camera's
                // x tilt. With z -16 and no tilt it is -16; with a 60 degree tilt it is -32.
                // Callers take the absolute value.
                return viewCamera.transform.localPosition.z / (float)Math.Cos(viewCamera.transform.localEulerAngles.x * Math.PI / 180f);

            }
        }
        #endregion

        #region 工具方法
        /// <summary>
        /// tile源数据u,v转换为游戏世界的uv
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <param name="type">menu</param>
        public void UpdateTileBGData(byte type, int u, int v, bool isLogicUV = false)
        {
            // Defaults to view UV here (isLogicUV false), unlike UpdateTileData. View 15,12
            // becomes logic 5,2.
            if (!isLogicUV)
            {
                u -= MapEnlargeSize;
                v -= MapEnlargeSize;
            }

            // Out-of-range cells are ignored entirely, including the redraw.
            if (IsOutArea(u, v))
            {
                return;
            }

            // Back sprite ids are stored sparsely under the packed key: added if missing,
            // otherwise overwritten.
            var key = MapUtils.UVToInt(u, v);
            if (tileData.TilebackSprite.ContainsKey(key))
            {
                tileData.TilebackSprite[key] = type;
            }
            else
            {
                tileData.TilebackSprite.Add(key, type);
            }

            // Redraws only when the cell currently has a shown tile. The tile type is read from
            // the flat array at v * 1000 + u, so logic 3,2 reads index 2003.
            var info = GetLiveTile(u, v);
            if (info != null)
            {
                info._showType = mShowType;
                DrawTile(info, u + MapEnlargeSize, v + MapEnlargeSize, tileData.data[(v) * tileDataUMaxNum + u]);
            }
        }

        public void UpdateTileData(byte type, int u, int v, bool isLogicUV = true)
        {
            if (!isLogicUV)
            {
                u -= MapEnlargeSize;
                v -= MapEnlargeSize;
            }
            // Unlike UpdateTileBGData, out-of-range input still reaches the redraw step; only the
            // data write is skipped.
            if (!IsOutArea(u, v))
            {
                tileData.data[(v) * tileDataUMaxNum + u] = type;
            }

            //地图显示
            var info = GetLiveTile(u, v);
            if (info != null)
            {
                info._showType = mShowType;
                DrawTile(info, u + MapEnlargeSize, v + MapEnlargeSize, GetDataForUV(u, v));
                // After the tile type is drawn, the back sprite is reapplied using view
                // coordinates.
                info.InitBackSprite(tileData.GetTileBackSprite((u + MapEnlargeSize), (v + MapEnlargeSize)), this);
            }
        }

        /// <summary>
        /// Editor-only paint. The type is first tried as a tile sprite. If that fails, it is tried
        /// as a back sprite on a cell whose tile data is 0. If both fail, the cell's tile data and
        /// back sprite are reset to 0.
        /// </summary>
        private void EditorUpdateTileBackData(byte type, int u, int v, bool isLogicUV = true)
        {
            if (!isMapTileEditor)
                return;
            if (!isLogicUV)
            {
                u -= MapEnlargeSize;
                v -= MapEnlargeSize;
            }
            TileShowInfo info = GetLiveTile(u, v);
            if (info != null)
            {
                info._showType = mShowType;
                if (info.InitTile(type, this))
                {
                    if (!IsOutArea(u, v))
                    {
                        tileData.data[(v) * tileDataUMaxNum + u] = type;
                    }
                }
                else 
                    if (GetDataForUV(u, v) == 0&&info.InitBackSprite(type, this))
                {
                    if (!IsOutArea(u, v))
                    {
                        var key = MapUtils.UVToInt(u, v);
                        tileData.TilebackSprite[key] = type;
                    }
                }
                else
                {
                    var key = MapUtils.UVToInt(u, v);
                
                    tileData.data[(v) * tileDataUMaxNum + u] = 0;

                
                    tileData.TilebackSprite[key] = 0;
                }
            }

        }

        /// <summary>
        /// 通过逻辑UV获取世界坐标
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <param name="isLogicUV"></param>
        /// <returns></returns>
        public Vector3 getWorldPosByUVIndex(int u, int v, bool isLogicUV = true)
        {
            // Diamond layout: x = (u + v) * w/2 and y = (u - v) * h/2, offset by this object's
            // position. Logic 0,0 is view 10,10, so with a 2.54 by 1.26 tile it lands at x 25.4, y
            // 0.
            if (isLogicUV)
            {
                u += MapEnlargeSize;
                v += MapEnlargeSize;
            }
            return new Vector3((u) * (_tileSize.x / 2f) + (v) * (_tileSize.x / 2f), -((v) * (_tileSize.y / 2f)) + (u) * (_tileSize.y / 2f), 0f) + transform.position;
        }

        /// <summary>
        /// Returns a copy of the keys, so callers can iterate while tiles are added or removed.
        /// </summary>
        public int[] GetLiveTileKeys()
        {
            int[] result = new int[_tileLivePool.Keys.Count];
            _tileLivePool.Keys.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Defaults to logic UV and converts it to view UV, because the live pool is keyed by view
        /// coordinates. Returns null when the cell is not shown.
        /// </summary>
        public TileShowInfo GetLiveTile(int u, int v, bool isLogicUV = true)
        {
            if (isLogicUV)
            {
                u += MapEnlargeSize;
                v += MapEnlargeSize;
            }
            int key = MapUtils.UVToInt(u, v);
            if (_tileLivePool.ContainsKey(key))
            {
                return _tileLivePool[key];
            }
            return null;
        }

        /// <summary>
        /// Takes an already packed view-UV key, such as those returned by GetLiveTileKeys.
        /// </summary>
        public TileShowInfo GetLiveTile(int key)
        {
            if (_tileLivePool.ContainsKey(key))
            {
                return _tileLivePool[key];
            }
            return null;
        }

        /// <summary>
        /// Forwarded to MapModel; islogicUV tells MapModel how to read u and v.
        /// </summary>
        public byte GetDataForUV(int u, int v, bool islogicUV = true)
        {
            return MapModel.Instance.GetDataForUV(u, v,islogicUV);
        }

        /// <summary>
        /// 查找是否在固定数据范围内
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public bool IsOutArea(int u, int v)
        {
            // Checks logic UV only: both axes must lie in 0..999, so view coordinates need 10
            // subtracted first.
            return u < 0 || v < 0 || u >= tileDataUMaxNum || v >= _tileDataVMaxNum;
        }

        // 获取屏幕坐标点所在的tile索引
        public int[] getLiveTileInScreenPos(Vector2 insPos, bool isNeedMapLogicUV = true)
        {
            if (_viewCamera != null)
            {
                // The screen point is projected at the camera's slant distance, made relative to
                // this object, and mapped from diamond to grid coordinates. Grid y grows negative
                // along v, hence the sign flip, and rounding picks the nearest cell.
                Vector2 temp = _dmCore.DiamondToQuad((Vector2)(ScreenPosToWorldPos(insPos) - transform.position));
                int[] result = new int[] { Mathf.RoundToInt(temp.x), -Mathf.RoundToInt(temp.y) };
                if (isNeedMapLogicUV)
                {
                    result[0] -= MapEnlargeSize;
                    result[1] -= MapEnlargeSize;
                }
                return result;
            }
            // Null when AwakeInit has not yet provided the camera.
            return null;
        }

        public Vector3 ScreenPosToWorldPos(Vector2 screenPos)
        {
            // Uses the absolute slant distance as the depth of the projected point.
            return _viewCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, Mathf.Abs(CameraZDistance)));
        }

        // 获取世界坐标点所在的tile索引
        public int[] getLiveTileInWorldPos(Vector3 insPos, bool isNeedMapLogicUV = true)
        {
            // Same mapping as getLiveTileInScreenPos without the projection. With isNeedMapLogicUV
            // false the result is view UV, which is what InitCameraCorners needs.
            Vector2 temp = _dmCore.DiamondToQuad((Vector2)(insPos - transform.position));
            int[] result = new int[] { Mathf.RoundToInt(temp.x), -Mathf.RoundToInt(temp.y) };
            if (isNeedMapLogicUV)
            {
                result[0] -= MapEnlargeSize;
                result[1] -= MapEnlargeSize;
            }
            return result;
        }


        /// <summary>
        /// 从信息数据中导入地图信息数据
        /// </summary>
        /// <param name="inf">代导入数据</param>
        public void ImportInfoData(string inf)
        {
            // Expects at least 14 comma-separated numbers in a fixed order: tile buffers u and v,
            // tile design width and height, background buffers u and v, background design width
            // and height, camera min and max size, random seed, back min and max size, and buff
            // size. A short or non-numeric string throws, leaving the fields parsed before it
            // already assigned.
            string[] infs = inf.Split(',');
            _uBuffer = int.Parse(infs[0]);
            _vBuffer = int.Parse(infs[1]);
            _designTileSize.x = float.Parse(infs[2]);
            _designTileSize.y = float.Parse(infs[3]);
            _bgUBuffer = int.Parse(infs[4]);
            _bgVBuffer = int.Parse(infs[5]);
            _designBGSize.x = float.Parse(infs[6]);
            _designBGSize.y = float.Parse(infs[7]);

            this.CameraMinOrghorgraphicSize = float.Parse(infs[8]);
            this.CameraMaxOrghorgraphicSize = float.Parse(infs[9]);
            this.mapBackRandomSeed = int.Parse(infs[10]);
            this.mapBackMinSize = float.Parse(infs[11]);
            this.mapBackMaxSize = float.Parse(infs[12]);
            this.mapBuffSize = float.Parse(infs[13]);
        }

        /// <summary>
        /// Only the first template is kept; later calls are ignored. It is parented under
        /// tilesGroup# as the first child, at unit scale.
        /// </summary>
        public void ImportTileObj(GameObject _obj)
        {
            if (mTileObj == null)
            {
                mTileObj = _obj;
                mTileObj.transform.SetParent(_tilesGroup);
                mTileObj.transform.SetAsFirstSibling();
                mTileObj.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// 导出地图信息数据
        /// </summary>
        /// <returns></returns>
        public string ExportsInfoData()
        {
            // All 14 fields are exported in the same order ImportInfoData reads them.
            return string
                .Concat(new object[] {
                    _uBuffer.ToString(), ",",
                    _vBuffer.ToString(), ",",
                    _designTileSize.x, ",",
                    _designTileSize.y, ",",
                    _bgUBuffer.ToString(), ",",
                    _bgVBuffer.ToString(), ",",
                    _designBGSize.x, ",",
                    _designBGSize.y, ",",
                    CameraMinOrghorgraphicSize, ",",
                    CameraMaxOrghorgraphicSize, ",",
                    mapBackRandomSeed, ",",
                    mapBackMinSize, ",",
                    mapBackMaxSize, ",",
                    mapBuffSize
                    });

        }



        /// <summary>
        /// 从二进制数据中导入图形数据
        /// </summary>
        /// <param name="data"></param>
        public void ImportTileBinaryData(byte[] data)
        {
            // Before Start in play mode, the call is stored in onInitCallBack and replayed by
            // Start. The replay passes this check because Start sets _isStarted before invoking
            // it.
            if (!_isStarted && Application.isPlaying)
            {
                onInitCallBack = delegate
                {
                    ImportTileBinaryData(data);
                };
                return;
            }



            // Continues only on a successful read. If the view is awake, init runs now; otherwise
            // one coroutine polls each frame end until Awake has run.
            if (MapModel.Instance.ReadFromBinary(data))
            {
                if (isAwaked)
                {
                    init();
                }
                else
                {
                    if (_waitForAwakeAfterInitLock == false)
                    {
                        _waitForAwakeAfterInitLock = true;
                        StartCoroutine(waitForAwakeAfterInit());
                    }

                }
            }

        }

        /// <summary>
        /// 导出图形数据
        /// </summary>
        /// <returns></returns>
        public byte[] ExportsTileBinaryData()
        {
            // Null when MapModel holds no tile data.
            if (tileData != null)
            {
                return tileData.WriteToBinary();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Polls at each frame end until awake, clears the lock so later imports can start a new
        /// wait, then initializes.
        /// </summary>
        IEnumerator waitForAwakeAfterInit()
        {
            do
            {
                yield return new WaitForEndOfFrame();
            } while (!isAwaked);
            _waitForAwakeAfterInitLock = false;
            init();
        }

        /// <summary>
        /// Re-enters init once the app is initialized; init then takes the editor branch again.
        /// </summary>
        IEnumerator waitForAppMainIsInited()
        {
            do
            {
                yield return new WaitForEndOfFrame();
            } while (!HonorFore.App.AppMain.IsInited);
            init();
        }

        /// <summary>
        /// 初始化地图数据
        /// 绘制桌面
        /// </summary>
        void init()
        {
            // Runs at most once to completion: it returns before Awake and after a successful
            // first draw. A return before _isInit is set lets a later call try again.
            if (!isAwaked || _isInit)
            {
                return;
            }

            #region GMTool地图编辑器使用的是精灵的集合
            // Editor mode reads configs directly from asset files and needs AppMain ready first.
            // It also creates a tile template from a prefab under tilesGroup#, assigning mTileObj
            // regardless of any imported template.
            if (isMapTileEditor && !mapEditorCacheIsEnd)
            {
                if (!HonorFore.App.AppMain.IsInited)
                {
                    StartCoroutine(waitForAppMainIsInited());
                    return;
                }
                string configInfo = AorIO.ReadStringFormFile("Assets/Resources/Config/Game/Map/MapResourseConfig.txt");
                ConfigManager.Instance.ImportStrInfo<MapResourseConfig>(configInfo);

                configInfo = AorIO.ReadStringFormFile("Assets/Resources/Config/Game/SeasonConfig.txt");
                ConfigManager.Instance.ImportStrInfo<SeasonConfig>(configInfo);

                configInfo = AorIO.ReadStringFormFile("Assets/Resources/Config/Game/TerrainConfig.txt");
                ConfigManager.Instance.ImportStrInfo<TerrainConfig>(configInfo);

                configInfo = AorIO.ReadStringFormFile("Assets/Resources/Config/Game/Map/TileMapDataConfig.txt");
                ConfigManager.Instance.ImportStrInfo<TileMapDataConfig>(configInfo);

                //导入TileItem
                var _tileItem = (GameObject)Resources.Load("TSUprefabs/MapView/MapTileItem");
                mTileObj = _tileItem.AddChild();
                mTileObj.transform.SetParent(_tilesGroup);
                mTileObj.transform.localPosition = Vector3.zero;
                mTileObj.transform.localScale = Vector3.one;
                MapModel.Instance.ImportMapAreaData(null);



                //更新精灵缓存项
                string dir = _tileSpriteInfoPath;
                if (!string.IsNullOrEmpty(dir))
                {
                    // mapEditorCacheIsEnd is set in the load callback, or immediately when no
                    // directory is given. Once set, this branch no longer runs.
                    ResourceTool.LoadAll<Sprite>(dir, (refs, sprites) =>
                         {
                             _spritesEditorCache = new Dictionary<string, Sprite>();
                             for (var i = 0; i < sprites.Length; i++)
                             {
                                 _spritesEditorCache.Add(i.ToString(), sprites[i]);
                             }
                             mapEditorCacheIsEnd = true;
                         }, ELoadType.Default);
                }
                else
                {
                    mapEditorCacheIsEnd = true;
                }

                    

                //是否开启城镇检查
                if (isShowTown)
                {
                    configInfo = AorIO.ReadStringFormFile("Assets/Resources/Config/Game/Map/MapAreaTownConfig.txt");
                    ConfigManager.Instance.ImportStrInfo<MapAreaTownConfig>(configInfo);
                    // Writes each town's sprite id into the tile data at its logic u, v, and
                    // redraws that cell if it is shown.
                    foreach (var t in ConfigManager.Instance.GetEditorConfigDic<MapAreaTownConfig>())
                    {
                        var temp = new MapTileTownData(t);
                        UpdateTileData((byte)temp.spriteId, temp.u, temp.v);
                    }
                }
           
            }
            #endregion

            // Without a tile design size nothing can be laid out, so init stops before setting
            // _isInit.
            if (_designTileSize == Vector2.zero)
                return;

            // Tile size must be known before DiamondMapping is built from it.
            calculateTileSize();

            _dmCore = new DiamondMapping(_tileSize);
            _bgItemCahe = new List<GameObject>();

            #region 编辑器导入精灵使用
            // Terrain ids from 1 up to the number of TerrainType names minus one are loaded, so
            // TerrainConfigDic must hold an entry for each of them.
            terrainCount = Enum.GetNames(typeof(TerrainType)).Length - 1;
            for (int i = 1; i <= terrainCount; i++)
            {
                string path = string.Empty;
                TerrainConfig terrainConfig = MapModel.Instance.TerrainConfigDic[i];

                path = terrainConfig.mapPlanPath;
                // The asset name is the last path segment, the text after the final slash.
                string name = path.Substring(path.LastIndexOf("/") + 1);
                int type = i;
                mAssetManager.LoadSpriteAsset(path, name);

            }

            #region 加载材质材质球
            string mapTileDefaultMat = "Texture/mapTiles/SpritesDefaultMat";
            mAssetManager.LoadDefauleMat(mapTileDefaultMat);
            #endregion
            #endregion

            #region 资源加载
            //加载图集
            List<TileMapDataConfig> tempList = new List<TileMapDataConfig>();
            // For every terrain, each TileMapDataConfig entry loads assets with paths resolved
            // through that terrain. SpriteRender entries need both an atlas and a material path
            // and are skipped otherwise. QuadAtlasSprite entries load a material together with the
            // file named by jsonDataPath.
            ConfigManager.Instance.GetConfigDic<TileMapDataConfig>(tempList);
            var atlasPath = new StringBuilder();
            var materialPath = new StringBuilder();
            var jsonPath = new StringBuilder();
            for (int i = 1; i <= terrainCount; i++)
            {
                TerrainConfig terrainConfig = MapModel.Instance.TerrainConfigDic[i];

                for (int j = 0; j < tempList.Count; j++)
                {
                    TileMapDataConfig tileMapDataConfig = tempList[j];
                    switch (tileMapDataConfig.showType)
                    {
                        case TileShowType.SpriteRender:
                            {
                                if (string.IsNullOrEmpty(tileMapDataConfig.spriteAtlasPath) || string.IsNullOrEmpty(tileMapDataConfig.materiarPath))
                                    break;
                                atlasPath = terrainConfig.GetImagePathByType(tileMapDataConfig.spriteAtlasPath);
                                materialPath = terrainConfig.GetImagePathByType(tileMapDataConfig.materiarPath);
                            
                                mAssetManager.LoadAtlasAsset(atlasPath.ToString(), materialPath.ToString());
                            }
                            break;
                        case TileShowType.QuadAtlasSprite:
                            {
                                materialPath = terrainConfig.GetImagePathByType(tileMapDataConfig.materiarPath);
                                jsonPath = terrainConfig.GetImagePathByType(tileMapDataConfig.jsonDataPath);
                            
                                mAssetManager.LoadQuadAtlasAsset(materialPath.ToString(), jsonPath.ToString());
                            }
                            break;
                    }


                }
            }

            //边界路面条纹
            string mapTile_caodi = "Texture/mapTiles/map_bianjieyun";
            mAssetManager.LoadAtlasAsset(mapTile_caodi);
            #endregion

            _cache_orthographicSize = _viewCamera.orthographicSize;
            _cache_aspect = _viewCamera.aspect;

            // UpdateBaseData returns at once here because _isInit is still false, so this first
            // draw uses the indices' current values until the next Update recomputes them.
            UpdateBaseData();
            // Drawing needs loaded tile data. Corners come first because DrawTiles tests cells
            // against quadPointArray, and _isInit is set before the weather and camera setup run.
            if (!_isInit && tileData != null && tileData.data != null)
            {
                InitCameraCorners();
                DrawBackground();
                DrawTiles();
                _isInit = true;
                InitTileWeather();
                OnInitComplete();
            }
        }

        private void InitTileWeather()
        {
            // The weather prefab is parented under the view camera. The callback discards the
            // object if this view was destroyed in the meantime (Unity's overloaded null check) or
            // a weather view already exists, so only one is kept.
            ResourceTool.CreatObj("Effect/uiEffect/tianqi/tianqi_xitong", delegate (GameObject obj)
            {
                if (this == null || _tileWeather != null)
                {
                    Object.Destroy(obj);
                    return;
                }
                obj.transform.SetAsLastSibling();
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
                _tileWeather = GameUtils.AddComponent<TileWeatherView>(obj);
                _tileWeather._tileMapView = this;
                _tileWeather.OnShowTerrain();
            }, ELoadType.Sync, true, viewCamera.transform);


        }

        /// <summary>
        /// 初始化摄像机
        /// </summary>
        protected virtual void OnInitComplete()
        {
            // Moves the rig to the world point under the screen center, then restores the camera's
            // previous world position. The rig's pivot shifts while the picture stays still.
            Vector2 centerPoint = new Vector2(Screen.width / 2f, Screen.height / 2f);
            var centerWorldPos = ScreenPosToWorldPos(centerPoint);

            var cam_pos = viewCamera.transform.position;

            viewCameraPos.transform.position = centerWorldPos;

            viewCamera.transform.position = cam_pos;

        }

        /// <summary>
        /// Cache lookups go to the asset manager that init filled.
        /// </summary>
        public Sprite getSpriteInCache(string name)
        {
            return mAssetManager.GetSpriteInCache(name);
        }

        public Material getSpriteMatInCache(string name)
        {
            return mAssetManager.GetSpriteMatInCache(name);
        }

        public TextAsset getSpriteTextAssetInCache(string name)
        {
            return mAssetManager.GetSpriteTextAssetInCache(name);
        }
        #endregion

        /// <summary>
        /// Resets the init flags. In the editor with an info path, it enters map-editor mode and
        /// reads the layout string before the rig is built.
        /// </summary>
        private void Awake()
        {
            _isInit = false;
            isAwaked = false;
            //设置高宽
            if (Application.isEditor && !string.IsNullOrEmpty(_tileInfoPath))
            {
                isMapTileEditor = true;

                string path = Application.dataPath + "/Resources/" + _tileInfoPath + "-t2i.txt";
                string info = AorIO.ReadStringFormFile(path);
                if (!string.IsNullOrEmpty(info))
                {
                    ImportInfoData(info);
                }
            }
            AwakeInit();
        }

        private void AwakeInit()
        {
            //设置摄像机宽高
            if (_viewCamera == null)
            {
                // Reuses an existing CameraPos# rig and its Camera child when present; otherwise
                // it creates them.
                _viewCameraPos = transform.Find("CameraPos#");
                if (_viewCameraPos == null)
                {
                    _viewCameraPos = new GameObject("CameraPos#").transform;
                    _viewCameraPos.SetParent(transform, false);
                }
                Transform viewcam = _viewCameraPos.Find("Camera");
                if (viewcam != null)
                {
                    _viewCamera = viewcam.GetComponent<Camera>();
                }

                // A newly created view camera renders everything except the mapEffect layer, while
                // both effect cameras render only that layer. Each effect camera clears depth and
                // has a higher depth than the one before, so it draws after it.
                var mapEffectLayer = 1 << LayerMask.NameToLayer("mapEffect");
                if (_viewCamera == null)
                {
                    _viewCamera = new GameObject("Camera").AddComponent<Camera>();
                    _viewCamera.nearClipPlane = 0.01f;
                    _viewCamera.farClipPlane = 220f;
                    _viewCamera.cullingMask = ~mapEffectLayer;
                    _viewCamera.depth = 40;
                    _viewCamera.allowHDR = false;

                    _viewCamera.transform.SetParent(_viewCameraPos.transform, false);
                    _viewCamera.transform.localPosition = new Vector3(0.38f, -1.65f, -8f);
                }
                GameObject efCamera = UIUtils.AddChild(_viewCamera.gameObject);
                efCamera.name = "effectCamera";
                efCamera.transform.SetParent(_viewCamera.transform);
                _effectCamera = efCamera.GetComponent<Camera>();
                _effectCamera.cullingMask = mapEffectLayer;
                _effectCamera.orthographic = true;
                _effectCamera.clearFlags = CameraClearFlags.Depth;
                _effectCamera.depth = _viewCamera.depth + 1;

                GameObject efCamera2 = UIUtils.AddChild(_effectCamera.gameObject);
                efCamera2.name = "effectCamera2";
                efCamera2.transform.SetParent(_viewCamera.transform);
                // The second effect camera is placed 5000 units above the view camera.
                efCamera2.transform.position = _viewCamera.transform.position + Vector3.up * 5000f;
                _effectCamera2 = efCamera2.GetComponent<Camera>();
                _effectCamera2.cullingMask = mapEffectLayer;
                _effectCamera2.orthographic = true;
                _effectCamera2.clearFlags = CameraClearFlags.Depth;
                _effectCamera2.depth = _effectCamera.depth + 1;
            }

            if (_lineRoot == null)
            {
                GameObject obj = new GameObject("Line Root");
                _lineRoot = obj.transform;
                _lineRoot.SetParent(transform, false);
                _lineRoot.localPosition = Vector3.zero;
                _lineRoot.SetAsLastSibling();
            }
            // Whichever camera was found or created is forced orthographic, all three cameras get
            // size 4, and the view camera is moved to local z -16, which CameraZDistance then
            // reads.
            _viewCamera.orthographic = true;
            ChangeCameraOrthographicSize(4);

            _viewCamera.transform.localPosition = new Vector3(_viewCamera.transform.localPosition.x, _viewCamera.transform.localPosition.y, -16f);

            //初始化tile容器
            _tileLivePool = new Dictionary<int, TileShowInfo>(600);
            _tileDespawnPool = new ArrayQueue<TileShowInfo>(600);

            isAwaked = true;
        }

        /// <summary>
        /// Design pixels are divided by pixels per unit, minus FusionDistance: 256 by 128 gives
        /// 2.54 by 1.26, and a 1024 by 1024 background gives 10.22 by 10.22.
        /// </summary>
        private void calculateTileSize()
        {
            _tileSize = new Vector2(_designTileSize.x / DefaultSpritePixelsPerUnit - FusionDistance, _designTileSize.y / DefaultSpritePixelsPerUnit - FusionDistance);
            _backgroundSize = new Vector2(_designBGSize.x / DefaultSpritePixelsPerUnit - FusionDistance, _designBGSize.y / DefaultSpritePixelsPerUnit - FusionDistance);
        }

        private bool _isStarted;
        void Start()
        {
            if (!string.IsNullOrEmpty(_tileInfoPath))
            {
                string path = Application.dataPath + "/Resources/" + _tileInfoPath;
                string info = AorIO.ReadStringFormFile(path + "-t2i.txt");
                // Start re-imports the info file when it is present and then the binary map data
                // from the same base path.
                if (!string.IsNullOrEmpty(info))
                {
                    ImportInfoData(info);
                }
                // In play mode _isStarted is still false here, so this import is deferred and then
                // run at the end of Start.
                byte[] _data = AorIO.ReadBytesFormFile(path + "-t2d.txt");
                if (_data != null && _data.Length > 0)
                {
                    ImportTileBinaryData(_data);
                }
            }
            // Set before replaying the deferred import, so the replay passes the _isStarted check.
            _isStarted = true;
            if (onInitCallBack != null)
            {
                onInitCallBack();
                onInitCallBack = null;
            }

        }



        //屏幕四角在摄影机坐标的位置
        private Vector3[] _currentCorners;
        /// <summary>
        /// Filled by InitCameraCorners from the view camera at its slant distance.
        /// </summary>
        public Vector3[] CurrentCorners
        {
            get
            {
                return _currentCorners;
            }
        }

        /// <summary>
        /// Wider corner set computed with mapBuffSize. Its first four points, converted to view UV,
        /// become quadPointArray.
        /// </summary>
        public Vector3[] _buffCorners;
        public Vector3[] BuffCorners
        {
            get
            {
                return _buffCorners;
            }
        }
        /// <summary>
        /// 绘制操作进入下一次刷新
        /// </summary>
        public void UpdateBaseData()
        {
            // Runs each Update before UpdateDraw, and only after init.
            if (!_isInit)
            {
                return;
            }
            // Clamps the rig into the map before anything reads its position.
            _BoundsCheck();

            // With IsUpdateMap off, only the corner data follow the camera: indices stay put and
            // nothing is marked dirty. Because the last position is stored only by UpdateDraw, the
            // corners are recomputed every frame while the camera differs from it.
            if (!IsUpdateMap)
            {

                if (_lastViewCameraPos != _viewCameraPos.localPosition || _lastViewMapZoom != MapZoom)
                {
                    InitCameraCorners();
                }
                return;
            }

            // Any move or zoom change since the last redraw refreshes weather and corners,
            // recomputes the camera tile and background cell, and marks the view dirty.
            if (_lastViewCameraPos != _viewCameraPos.localPosition || _lastViewMapZoom != MapZoom)
            {
                //优化弹出时 出现多余的卡顿
                if (_tileWeather != null)
                {
                    _tileWeather.OnShowTerrain();
                }

                InitCameraCorners();
                var lUV = _dmCore.DiamondToQuad(new Vector2(_viewCameraPos.localPosition.x, _viewCameraPos.localPosition.y));

                // View index clamp range is 10..1019, while _BoundsCheck keeps the rig within
                // 10..1009.
                _indexU = Mathf.Clamp(Mathf.RoundToInt(lUV.x), MapEnlargeSize, tileDataUMaxNum - 1 + MapEnlargeSize*2);
                _indexV = Mathf.Clamp(-Mathf.RoundToInt(lUV.y), MapEnlargeSize, _tileDataVMaxNum - 1 + MapEnlargeSize*2);



                _indexBGU = Mathf.RoundToInt(_viewCameraPos.localPosition.x / _backgroundSize.x);
                _indexBGV = Mathf.RoundToInt(_viewCameraPos.localPosition.y / _backgroundSize.y);

                _isBaseDataDirty = true;
            }
        }

        #region 扩展新摄影机的可视范围
        /// <summary>
        /// 记录当前摄影机显示的四角坐标
        /// </summary>
        private void InitCameraCorners()
        {
            // Corner world points are taken at the camera's slant distance. The four buffered
            // corners, converted to view UV, define the quad that decides which tiles stay live.
            float distance = Mathf.Abs(CameraZDistance);
            _currentCorners = CameraUtils.GetCorners(_viewCamera, distance, 1, 0);
            _buffCorners = CameraUtils.GetCorners(_viewCamera, distance, 2, mapBuffSize);
            for (int i = 0; i < quadPointArray.Length; i++)
            {
                var vec = getLiveTileInWorldPos(_buffCorners[i], false);
                quadPointArray[i] = new Vector2(vec[0], vec[1]);
            }
        }
        #endregion

        /// <summary>
        /// 绘制操作
        /// </summary>
        public void UpdateDraw()
        {
            // Rotation is reset every frame, so the diamond layout stays axis-aligned in world
            // space.
            transform.rotation = Quaternion.identity;
            if (_isInit && _isBaseDataDirty)
            {
                // Despawn runs before DrawTiles, so tiles leaving the quad are already in the
                // reuse queue when new cells need objects. The last position and zoom are stored
                // only after a redraw.
                DrawAvalongTerrain();
                DrawBackground();
                DespawnTiles();
                DrawTiles();
                _isBaseDataDirty = false;
                _lastViewCameraPos = _viewCameraPos.localPosition;
                _lastViewMapZoom = MapZoom;
            }
        }

        /// <summary>
        /// 根据最近的 TileMap2DView45R 生成的 location buff。
        /// </summary>
        public Vector2[] quadPointArray = new Vector2[4];

        /// <summary>
        /// 是否走逻辑更新的
        /// </summary>
        public bool IsUpdateMap = true;
        /// <summary>
        /// Each frame: update indices, redraw if dirty, then report a change of zoom band.
        /// </summary>
        void Update()
        {
            UpdateBaseData();
            UpdateDraw();

            if (mLastShowType != mShowType)
            {
                mLastShowType = mShowType;

                if (ScaleTypeChangeCall != null)
                {
                    this.ScaleTypeChangeCall();
                }
            }
        }

        private GameObject mTerrain;

        /// <summary>
        /// Prevents a second load while the terrain prefab is still loading.
        /// </summary>
        bool isInitAvalong = false;
        void DrawAvalongTerrain()
        {
            // Mathf.Clamp returns 500 unchanged only when 500 lies inside the range, so this tests
            // whether logic cell 500 is within twice the sprite counts of the camera on both axes.
            // For example, logicIndexU 480 with showSpriteUNum 15 spans 450..510. Inside that
            // range the prefab is loaded once under tilesGroup#; outside it, any loaded prefab is
            // destroyed.
            if (500 == Mathf.Clamp(500, logicIndexU - showSpriteUNum * 2, logicIndexU + showSpriteUNum * 2) && 500 == Mathf.Clamp(500, logicIndexV - showSpriteVNum * 2, logicIndexV + showSpriteVNum * 2))
            {
                if (!isInitAvalong && mTerrain == null)
                {
                    isInitAvalong = true;
                    ResourceTool.CreatObj("TSUprefabs/AvalongTerrain/AvalongTerrain", delegate(GameObject obj)
                    {
                        // Unity's overloaded null check: the view may have been destroyed before
                        // the load finished.
                        if (this == null)
                        {
                            Object.Destroy(obj);
                            return;
                        }
                        obj.transform.localPosition = Vector3.zero;
                        obj.transform.localScale = Vector3.one;
                        mTerrain = obj;
                        isInitAvalong = false;
                    }, ELoadType.Default, true, _tilesGroup.transform);
                }
            }
            else
            {
                if (mTerrain != null)
                {
                    Object.Destroy(mTerrain.gameObject);
                    mTerrain = null;
                }
            }

        }

        /// <summary>
        /// Converts the rig position to grid coordinates, clamps u to 10..1009 and grid y to
        /// -1009..-10 (v is the negated y), and writes the resulting diamond position back, keeping
        /// z.
        /// </summary>
        void _BoundsCheck()
        {
            var lUV = _dmCore.DiamondToQuad(new Vector2(_viewCameraPos.localPosition.x, _viewCameraPos.localPosition.y));
            lUV.x = Mathf.Clamp(lUV.x, MapEnlargeSize, tileDataUMaxNum - 1 + MapEnlargeSize);
            lUV.y = Mathf.Clamp(lUV.y, -(_tileDataVMaxNum - 1 + MapEnlargeSize), -MapEnlargeSize);
            var nUv = _dmCore.QuadToDiamond(new Vector2(lUV.x, lUV.y));

            _viewCameraPos.localPosition = new Vector3(nUv.x, nUv.y, _viewCameraPos.localPosition.z);
        }

        /// <summary>
        /// Same clamp as _BoundsCheck applied to any point, returning a new vector with the
        /// original z.
        /// </summary>
        public Vector3 ModifBounds(Vector3 vec)
        {
            Vector3 output;
            output = new Vector3();
            var lUV = _dmCore.DiamondToQuad(new Vector2(vec.x, vec.y));
            lUV.x = Mathf.Clamp(lUV.x, MapEnlargeSize, tileDataUMaxNum - 1 + MapEnlargeSize);
            lUV.y = Mathf.Clamp(lUV.y, -(_tileDataVMaxNum - 1 + MapEnlargeSize), -MapEnlargeSize);
            var nUv = _dmCore.QuadToDiamond(new Vector2(lUV.x, lUV.y));
            output = new Vector3(nUv.x, nUv.y, vec.z);
            return output;
        }


        /// <summary>
        /// 释放超出范围的tile
        /// </summary>
        void DespawnTiles()
        {
            // Keys are copied first because entries are removed during the loop.
            int[] keys = new int[_tileLivePool.Keys.Count];
            _tileLivePool.Keys.CopyTo(keys, 0);
            TileShowInfo info;
            for (int i = 0; i < keys.Length; i++)
            {
                info = _tileLivePool[keys[i]];
                if (info == null)
                    continue;
                // Tiles whose view UV falls outside the buffered quad are cached, queued for
                // reuse, hidden and reported to OnDespawnTile.
                if (!MathUtils.IsQuadInter(quadPointArray[0], quadPointArray[2], quadPointArray[1], quadPointArray[3], new Vector2(info.u, info.v)))
                {
                    _tileLivePool.Remove(keys[i]);
                    info.Cache();
                    _tileDespawnPool.Add(info);
                    info.SetActive(false);
                    OnDespawnTile(info.u, info.v);
                }
            }
        }

        /// <summary>
        /// Background pieces form a grid of _bgItemUmax per row around the camera's background
        /// cell, reused by index from _bgItemCahe.
        /// </summary>
        protected virtual void DrawBackground()
        {
            // The first call finds or creates Background# and clears any children left from
            // before.
            if (_Background == null)
            {
                _Background = transform.Find("Background#");
                if (_Background == null)
                {
                    _Background = new GameObject("Background#").transform;
                    _Background.SetParent(transform, false);
                }
                while (_Background.childCount > 0)
                {
                    DestroyImmediate(_Background.GetChild(0).gameObject);
                }
                _Background.localPosition = Vector3.zero;
            }
            Vector3 standTilePos = new Vector3(_indexBGU * _backgroundSize.x, _indexBGV * _backgroundSize.y, 0f);

            // Recomputes the counts only when zoom changed since the last redraw.
            UpdateBGMax();

            for (int i = 0; i < _bgItemMax; i++)
            {
                //求得，当前tile的位置
                Vector3 _tilePos = standTilePos + new Vector3(((i % _bgItemUmax) - showBgUNum) * _backgroundSize.x, ((i / _bgItemUmax) - showBgVNum) * _backgroundSize.x, 0f);
                // Terrain comes from the cell under the piece's position, clamped into logic
                // range, so pieces beyond the map edge take the edge cell's terrain.
                Vector2 LocalocaUV = dmCore.DiamondToQuad(new Vector2(_tilePos.x, _tilePos.y));
                int localUVU = Mathf.Clamp(Mathf.RoundToInt(LocalocaUV.x) - MapEnlargeSize, 0, tileDataUMaxNum - 1);
                int localUVV = Mathf.Clamp(-Mathf.RoundToInt(LocalocaUV.y) - MapEnlargeSize, 0, _tileDataVMaxNum - 1);
                int localUVT = MapModel.Instance.GetTerrainForUV(localUVU, localUVV);


                // The cache grows one piece at a time, so index i is new exactly when it equals
                // the current count.
                if (i == _bgItemCahe.Count)
                {
                    GameObject _obj = new GameObject();
                    _obj.name = "bgItem#";
                    _obj.transform.SetParent(_Background, false);

                    _bgItemCahe.Add(_obj);
                    BoxCollider bc = GameUtils.AddComponent<BoxCollider>(_obj);

                    bc.size = new Vector3(_designBGSize.x / DefaultSpritePixelsPerUnit, _designBGSize.y / DefaultSpritePixelsPerUnit, 0f);
                    _obj.layer = LayerMask.NameToLayer("floor");
                    _obj.gameObject.SetActive(true);
                }

                SpriteRenderer sr = _bgItemCahe[i].GetComponent<SpriteRenderer>();
                if (sr == null)
                {
                    sr = _bgItemCahe[i].AddComponent<SpriteRenderer>();
                }

                // The sprite name is the terrain string followed by _caodi, looked up in the asset
                // cache. Sorting order -1 places it below sprites at order 0 on the same sorting
                // layer.
                var spriteName = new StringBuilder();
                spriteName.Append(MapUtils.GetTerrainStr(localUVT));
                spriteName.Append(@"_caodi");
                sr.sprite = getSpriteInCache(spriteName.ToString());

                sr.sortingOrder = -1;


                _bgItemCahe[i].transform.localPosition = _tilePos;
                _bgItemCahe[i].SetActive(true);
            }

            // Pieces beyond the current count stay cached but hidden, for example after zooming
            // in.
            for (int i = _bgItemMax; i < _bgItemCahe.Count; i++)
            {
                _bgItemCahe[i].gameObject.SetActive(false);
            }
        }

        int showBgUNum, showBgVNum;
        /// <summary>
        /// Factor applied to the visible half size before counting pieces.
        /// </summary>
        private const float bufferSize = 1.5f;

        /// <summary>
        /// Example: half size 8 by 4.5 becomes 12 by 6.75. Over a 10.22 piece that is 2 and 1
        /// pieces; adding a buffer of 1 gives 3 and 2. That makes 6 per row and 2 * 2 * 6 = 24
        /// pieces.
        /// </summary>
        void UpdateBGMax()
        {
            if (_lastViewMapZoom == MapZoom)
            {
                return;
            }
            float distance = CameraZDistance;
            var size = CameraUtils.GetCornerHalfSize(viewCamera, Mathf.Abs(distance));

            size *= bufferSize;

            float tempMaxSumUBy2 = size.x;
            float tempMaxSumVBy2 = size.y;

            int showUNum = Mathf.CeilToInt(tempMaxSumUBy2 / _backgroundSize.x);
            int showVNum = Mathf.CeilToInt(tempMaxSumVBy2 / _backgroundSize.y);
            showBgUNum = showUNum + _bgUBuffer;
            showBgVNum = _bgVBuffer + showVNum;

            _bgItemUmax = showBgUNum * 2;
            _bgItemMax = showBgVNum * 2 * _bgItemUmax;
        }

        int showSpriteUNum, showSpriteVNum;
        /// <summary>
        /// Counts come from the quad's extents in view UV plus the tile buffers. With corner 1 at x
        /// 40, corner 2 at x 20 and _uBuffer 8, showSpriteUNum is 8 + 20 = 28. The V count uses the
        /// y extent between corners 3 and 0 the same way.
        /// </summary>
        void UpdateDrawSpriteNum()
        {
            if (_lastViewMapZoom == MapZoom)
            {
                return;
            }
            Vector2 originV = new Vector2(quadPointArray[2].x, quadPointArray[0].y);
            Vector2 sizeU = new Vector2(originV.x, quadPointArray[3].y);
            Vector2 sizeV = new Vector2(quadPointArray[1].x, originV.y);
            showSpriteUNum = _uBuffer + Mathf.Abs((int)(sizeV.x - originV.x));
            showSpriteVNum = _vBuffer + Mathf.Abs((int)(sizeU.y - originV.y));
        }

        /// <summary>
        /// Tests a view-UV cell against the same buffered quad that DespawnTiles and DrawTiles use.
        /// </summary>
        public bool IsCameraInter(int u, int v)
        {
            return MathUtils.IsQuadInter(quadPointArray[0], quadPointArray[2], quadPointArray[1], quadPointArray[3], new Vector2(u, v));
        }


        void DrawTiles()
        {
            // The first call finds or creates tilesGroup#, creates the two effect groups beside it
            // when it is new, and clears any leftover children.
            if (_tilesGroup == null)
            {
                _tilesGroup = transform.Find("tilesGroup#");
                if (_tilesGroup == null)
                {
                    _tilesGroup = new GameObject("tilesGroup#").transform;
                    _tilesGroup.SetParent(transform, false);

                    _effectGroup = new GameObject("effectGroup#").transform;
                    _effectGroup.SetParent(transform, false);
                    _effectGroup.SetLayer(LayerMask.NameToLayer("mapEffect"));

                    _effectGroup2 = new GameObject("effectGroup2#").transform;
                    _effectGroup2.SetParent(transform, false);
                    _effectGroup2.SetLayer(LayerMask.NameToLayer("mapEffect"));
                }
                while (_tilesGroup.childCount > 0)
                {
                    DestroyImmediate(_tilesGroup.GetChild(0).gameObject);
                }
            }





            UpdateDrawSpriteNum();

            // Candidate cells form a box around the camera index. v runs from the top value
            // downward and u starts no lower than 0, and only cells inside the buffered quad are
            // drawn.
            int _maxU = _indexU + showSpriteUNum;
            int _maxV = _indexV + showSpriteUNum;
            int _minV = _indexV - showSpriteVNum;

            int temp;
            for (int v = _maxV; v > _minV; v--)
            {
                for (
                    int u = _indexU - showSpriteVNum < 0 ? 0 : _indexU - showSpriteVNum;
                    u < _maxU;
                    u++)
                {
                    temp = MapUtils.UVToInt(u,v);
                    if (MathUtils.IsQuadInter(quadPointArray[0], quadPointArray[2], quadPointArray[1], quadPointArray[3], new Vector2(u, v)))
                    {
                        if (!_tileLivePool.ContainsKey(temp))
                        {
                            
                            GameObject itemObj;

                            // A tile object comes from the reuse queue when possible. If the head
                            // entry is null, the queue is cleared and a new object is created from
                            // the template instead.
                            if (_tileDespawnPool.Size > 0)
                            {
                                if (_tileDespawnPool.Get() == null)
                                {
                                    _tileDespawnPool.Clear();
                                    itemObj = mTileObj.AddChild(_tilesGroup);
                                }
                                else
                                {
                                    itemObj = _tileDespawnPool.Remove().gameObject;
                                }
                            }
                            else
                            {
                                itemObj = mTileObj.AddChild(_tilesGroup);
                            }


                            itemObj.SetActive(true);

                            // Adds TileShowInfo when the object lacks it, then registers the tile
                            // under its packed key before drawing it.
                            TileShowInfo info = itemObj.transform.GetComponent<TileShowInfo>();
                            if (info == null)
                            {
                                info = itemObj.AddComponent<TileShowInfo>();
                            }

                            info.u = u;
                            info.v = v;

                            info._showType = mShowType;
                            _tileLivePool.Add(temp, info);
                            DrawTile(info, u, v, GetDataForUV(u, v, false));
                        }
                        else
                        {
                            // An existing tile is redrawn only when the zoom band changed and its
                            // sprite id is one shown as a UI icon.
                            if (_tileLivePool[temp]._showType != mShowType &&
                                TileMapData.IsShowUIIcon(_tileLivePool[temp].spriteId))
                            {
                                TileShowInfo info = _tileLivePool[temp];
                                info._showType = mShowType;
                                DrawTile(info, u, v, GetDataForUV(u, v, false));
                            }
                        }


                    }
                }

            }

        }

        /// <summary>
        /// Hook for subclasses, called with the view UV of each removed tile.
        /// </summary>
        protected virtual void OnDespawnTile(int u, int v)
        {

        }

        /// <summary>
        /// 绘制地图块操作
        /// </summary>
        /// <param name="_showInfo"></param>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <param name="type"></param>
        protected virtual void DrawTile(TileShowInfo _showInfo, int u, int v, int type)
        {
            // Position uses the diamond layout relative to this object: view 10,10 with a 2.54 by
            // 1.26 tile gives 25.4, 0.
            _showInfo.transform.localPosition = new Vector3((u + v) * _tileSize.x / 2f, (u - v) * _tileSize.y / 2f, 0f);

            if (waterEditor)
            {
                if (!TileMapData.IsWaterPoint(type))
                {
                    return;
                }
            }
           
            // The back sprite is tried only when the tile type itself does not draw. If neither
            // draws, the object is hidden but stays in the live pool.
            if (!_showInfo.InitTile(type, this) && !_showInfo.InitBackSprite(tileData.GetTileBackSprite(u, v, false), this))
            {
                _showInfo.SetActive(false);
            }
        }

        /// <summary>
        /// 绘制Poly2d带图集的图片
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <param name="type"></param>
        /// <param name="specialStateDis"></param>
        public void DrawTileSp2(int u, int v, int type, string specialStateDis = "")
        {
            // Does nothing for cells not shown. The terrain under the cell picks the material path
            // for the sprite id and special state, and the sorting comes from the cell's position.
            if (GetLiveTile(u, v) == null)
            {
                return;
            }
            var terrainConfig = MapModel.Instance.TerrainConfigDic[MapModel.Instance.GetTerrainForUV(u, v, false)];
            var info = GetLiveTile(u, v);
            var path = terrainConfig.GetQuadImageMatPathByShowSpriteId(type, specialStateDis);
            var tileMapDataConfig = MapModel.Instance.TileMapDataConfigDic[type];
            info.DrawTile2(path.ToString(), this, TileMapData.GetSorting(u, v), tileMapDataConfig);
        }

        public void UpdateBackgroundColor(Color _color)
        {
            // Only pieces in use are tinted. Each is expected to carry the SpriteRenderer that
            // DrawBackground adds.
            for (int i = 0; i < _bgItemMax; i++)
            {
                if (_bgItemCahe[i] == null)
                {
                    continue;
                }
                _bgItemCahe[i].GetComponent<SpriteRenderer>().color = _color;
            }
        }
        /// <summary>
        /// White by day; on night maps, the background color the day-and-night model gives for the
        /// current time.
        /// </summary>
        public void UpdateBackgroundColorWithDayDandNight()
        {
            Color c = Color.white;
            if (MapModel.Instance.IsNightMap)
            {
                c = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.BackGround);
            }


            UpdateBackgroundColor(c);
        }

        /// <summary>
        /// 销毁MapView
        /// </summary>
        public virtual void OnDestroy()
        {
            // Releases the tile template and all loaded assets, and clears the two config
            // dictionaries in MapModel. init indexes TerrainConfigDic, so it must be filled again
            // before another view initializes.
            if (mTileObj != null)
            {
                Object.Destroy(mTileObj.gameObject);
            }
            mAssetManager.ReleaseAllAsset();
            MapModel.Instance.TileMapDataConfigDic = null;
            MapModel.Instance.TerrainConfigDic = null;
        }
    }
}
