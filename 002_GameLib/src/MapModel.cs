/*
 * Holds the client-side state of a 1000×1000 logical world map as one lazily created singleton. It
 * loads byte grids from text assets: area ids, terrain, town-area ids, and static map info, which
 * is parsed into TileMapData. It also keeps a dictionary of live tile objects keyed by
 * MapUtils.UVToInt, the player's city position, army lists, and killed-monster, resource-level and
 * fight-time records. The Import methods chain asynchronous loads through callbacks, and the grid
 * lookups further down assume those loads have finished. Army updates feed MSGQuequeManager
 * queues; once Init has registered the timer-over handler, an expiring queue sends arrival or
 * return requests through MapNet. The recall methods show confirm dialogs and, on the server
 * reply, remove queue entries and refresh or close the recall view.
 */
using System.Collections.Generic;
using UnityEngine;
using HonorCore.Config;
using HonorCore.Enent;
using HonorFore.Loader;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore;
using HonorCore.Time;
using System;
using HonorFore.GUI.AorUI;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
	[ModelDisposeAttribute(eGameStateType.GameMainScreen)]
	public class MapModel : ModelBase {

		/// <summary>
		/// Backing field for Instance; it is created on the first read and reused afterwards, and
		/// Dispose does not clear it.
		/// </summary>
		private static MapModel instance;

		// 逻辑表现uv坐标
		public Vector2 myCityMapPos = new Vector2 (0f, 0f);

		/// <summary>
		/// Parsed static map grid. It is null until ReadFromBinary runs, and it is set back to null
		/// when parsing fails, so readers of TileMapData must allow for null.
		/// </summary>
		private TileMapData tileMapData;
		public TileMapData TileMapData{
			get{ return this.tileMapData; }
		}
		// 地图逻辑uv区域长度
		public const int uvLength = 1000;
		
		/// <summary>
		/// Fixed value: the resource type charged for sending armies out on the map is always
		/// Res_Pvp.
		/// </summary>
		public ResType MapArmyOutCostType{
			get{ return ResType.Res_Pvp; }
		}

		/// <summary>
		/// An existing TileMapData object is reused rather than replaced, so references taken
		/// earlier still point at the refreshed grid when parsing succeeds.
		/// </summary>
		public bool ReadFromBinary(byte[] data)
		{
			if (tileMapData == null) {
				tileMapData = new TileMapData ();
			}
			// Both dimensions are reset to uvLength before parsing, so the grid is 1000 by 1000
			// whatever the binary contains.
			tileMapData.LoadDefault (uvLength, uvLength);

			// On a parse failure the field is dropped and false returned; the caller in
			// ImportMapInfoData does not check this result.
			if (!tileMapData.ReadFromBinary (data)) {
				tileMapData = null;
				return false;
			}

			return true;
		}

		/// <summary>
		/// Set to true only by SetDummyMapParam in this class; nothing here sets it back.
		/// </summary>
		public bool DummyMap = false;
		public Vector2 DummyMonsterPoint;
		public int DummyMonsterInt{
			get{ return MapUtils.UVToInt (DummyMonsterPoint); }
		}

		/// <summary>
		/// Packed UVToInt value of the city position as it was just before SetDummyMapParam
		/// overwrote it.
		/// </summary>
		public int DummyMap_Backup = 0;
		public bool IsNoOffline = false;	//是否在线
		/// <summary>
		/// The backup must be taken before the two assignments below, otherwise it would store the
		/// fixed coordinates instead of the real city position.
		/// </summary>
		public void SetDummyMapParam()
		{
			DummyMap = true;
			DummyMap_Backup = MapUtils.UVToInt (myCityMapPos);
			myCityMapPos.x = 631;
			myCityMapPos.y = 421;
		}
       
		/// <summary>
		/// Inclusive range 0..uvLength-1 on each axis: (999, 0) is inside, while (1000, 0) and (-1,
		/// 5) are outside. This gives the same answer as !IsOutArea.
		/// </summary>
		public bool IsInMap(int _IndexU,int _IndexV)
		{
			if(_IndexU<0 || _IndexU>(uvLength-1))
			{ 
				return false;
			}
			if(_IndexV<0 || _IndexV>(uvLength-1))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Always false.
		/// </summary>
		public bool IsNightMap
		{
			get{ return false;}
		}

        /// <summary>
        /// 大地图  dummy collider 上限
        /// </summary>
        public int MapCityLimitSize
        {
            get
            {
                // The global definition string is read and parsed on every access; nothing is
                // cached.
                return StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.MapCityModeLimitSize));
            }
        }
		#region native
		/// <summary>
		/// 地图区域数据
		/// </summary>
		private byte[] areaData;

		/// <summary>
		/// 地图区域地形数据
		/// </summary>
		private byte[] terrainData;

		/// <summary>
		/// 主城区域数据
		/// </summary>
		private byte[] townAreaData;

		/// <summary>
		/// 地形数据
		/// </summary>
		private Dictionary<long, TerrainConfig> mTerrainConfigDic;

		/// <summary>
		/// 地图数据
		/// </summary>
		private Dictionary<long, TileMapDataConfig> mTileMapDataConfigDic;

		//静态地图编辑数据
		private byte[] mapInfoData;
		#endregion

		//加载路径
		private AorLoader loader;

		/// <summary>
		/// Lazily creates the singleton on first access; every later call returns that same object.
		/// </summary>
		public static MapModel Instance
		{
			get
			{
				if (instance == null) instance = new MapModel();
				return instance;
			}
		}

		/// <summary>
		/// 我的主城数据
		/// </summary>
		public int MyCityPosInt
		{
			get{
				// Packs the truncated integer city coordinates, so it stays in step with
				// MyCityPosX and MyCityPosY.
				return MapUtils.UVToInt(MyCityPosX,MyCityPosY);
			}
		}

		public int MyCityPosX
		{
			get{
				// The cast truncates toward zero: a stored x of 12.7 reads as 12.
				return (int)myCityMapPos.x;
			}
		}

		public int MyCityPosY
		{
			get{
				return (int)myCityMapPos.y;
			}
		}

        /// <summary>
        /// 获取大城市 四个点位
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public List<int> GetCityAllPosInt(int u, int v)
        {
            // Returns the 2×2 footprint anchored at (u, v), extending toward +u and −v. For (10,
            // 20) the list is (10,20), (11,20), (10,19), (11,19), in that order. Callers such as
            // IsCityPosNearTownArea iterate it. There is no bounds check, so near an edge some
            // entries lie outside the map.
            List<int> result = new List<int>();
            result.Add(MapUtils.UVToInt(u, v));//[0]: [u	  ][v  ]  右
            result.Add(MapUtils.UVToInt(u + 1, v));//[1]: [u+1][v  ]  下
            result.Add(MapUtils.UVToInt(u, v - 1));//[2]: [u	  ][v-1]  上
            result.Add(MapUtils.UVToInt(u + 1, v - 1));//[3]: [u+1][v-1]  左
            return result;
        }

		#region map data

		/// <summary>
		/// Live tile objects keyed by UVToInt(u, v). UpdateTileDataMap removes entries of type None
		/// instead of storing them. Only Dispose sets the field to null, and several methods
		/// recreate it on demand.
		/// </summary>
		private Dictionary<int,MapTileData> TileDataMap = new Dictionary<int, MapTileData>();
		public bool IsMovedCity_NearSearch = true;
		//读取地图区域数据
		public void ImportMapAreaData(CallBack call)
		{
			// When areaData is cached and a callback is given, the three other loads run one after
			// another: map info, then terrain, then town area. The callback fires only after the
			// last one. Without a callback they are started independently.
			string loadUrl = "TileDataRes/TileData/TileDataArea";
			if (areaData != null) {
				if (call != null) {
					//读取静态地图数据
					ImportMapInfoData(delegate() {
						//读取地形数据
						ImportMapTerrainData(delegate() {
                            //主城区域数据
                            ImportTownAreaData(call);
						});
					});
				} else {
					//读取地形数据
					ImportMapTerrainData(null);
                    // With no callback the three loads complete in whatever order their assets
                    // arrive; nothing waits on them.
                    ImportTownAreaData(null);
                    ImportMapInfoData(null);
				}
			} else {
				// The area grid is fetched first; the same two-way branching then runs inside its
				// completion callback.
				LoadTextAsset(loadUrl,delegate(UnityEngine.TextAsset obj) {
					areaData = obj.bytes;
					if (call != null) {
						//读取静态地图数据
						ImportMapInfoData(delegate() {
                            //读取地形数据
                            ImportMapTerrainData(delegate () {
                               //主城区域数据
                               ImportTownAreaData(call);
                            });
                        });
					}
                    else
                    {
                        //读取地形数据
                        ImportMapTerrainData(null);
                        ImportTownAreaData(null);
                        ImportMapInfoData(null);
                    }
				}
				);
			}
		}

        public byte[] AreaData
        {
            get
            {
                return areaData;
            }
        }

		//读取地图地形数据
		public void ImportMapTerrainData(CallBack call)
		{
			// Loads once per model lifetime. When the bytes are already cached the callback runs
			// synchronously, before this method returns.
			string loadUrl = "TileDataRes/TileData/TileDataTerrain";
			if(terrainData == null)
			{
				LoadTextAsset(loadUrl,delegate(TextAsset obj) {
					terrainData = obj.bytes;
					if(call!=null)
					{					
						call.Invoke();
					}
				}
				);
			}else if(call!=null){
				call.Invoke();
			}
		}

		public byte[] TerrainData
		{
			get
			{
				return terrainData;
			}
		}

		//读取主城区域数据
		public void ImportTownAreaData(CallBack call)
		{
			// Same load-once pattern as ImportMapTerrainData: a cached table invokes the callback
			// immediately.
			string loadUrl = "TileDataRes/TileData/TownArea";
			if (townAreaData == null) {
				LoadTextAsset (loadUrl, delegate(TextAsset obj) {
					townAreaData = obj.bytes;
					if (call != null) {					
						call.Invoke ();
					}
				}
				);
			} else if (call != null) {
				call.Invoke ();
			}
		}
	

        public byte[] TownAreaData
        {
            get
            {
                return townAreaData;
            }
        }
        /// <summary>
        /// Fetched from ConfigManager on first read and cached. Assigning null through the setter
        /// makes the next read fetch again.
        /// </summary>
        public Dictionary<long, TerrainConfig> TerrainConfigDic
		{
			get
			{
				
					if(mTerrainConfigDic==null)
					{
						mTerrainConfigDic = ConfigManager.Instance.GetConfigDictionary<TerrainConfig>();
					}
					return mTerrainConfigDic;
			}
			set
			{
				mTerrainConfigDic=value;
			}
		}
		/// <summary>
		/// Same lazy cache as TerrainConfigDic, for TileMapDataConfig entries.
		/// </summary>
		public Dictionary<long, TileMapDataConfig> TileMapDataConfigDic
		{
			get
			{
				
					if(mTileMapDataConfigDic==null)
					{
						mTileMapDataConfigDic = ConfigManager.Instance.GetConfigDictionary<TileMapDataConfig>();
					}
					return mTileMapDataConfigDic;
			}
			set
			{
				mTileMapDataConfigDic=value;
			}
		}
		//读取静态地图信息数据
		public void ImportMapInfoData(CallBack call)
		{
			// Unlike the other imports, this one also parses its bytes into TileMapData before
			// calling back.
			string loadUrl = "TileDataRes/TileData/TileDataAsset-t2d";
			if(mapInfoData == null)
			{
				LoadTextAsset(loadUrl,delegate(TextAsset obj) {
					// The callback runs whether or not parsing succeeded, so code reached through
					// it should check TileMapData for null.
					mapInfoData = obj.bytes;
					//读取静态地图信息
					ReadFromBinary(mapInfoData);
					if(call!=null)
					{					
						call.Invoke();
					}
				}
				);
			}else if(call!=null){
				call.Invoke();
			}
		}

		public byte[] MapInfoData{
			get{ return mapInfoData; }
		}

		/// <summary>
		/// All loads go through one lazily created AorLoader stored in the field; each completion
		/// handler calls Dispose on it after delivering its asset.
		/// </summary>
		private void LoadTextAsset(string url,CallBack<TextAsset> call)
		{
			if (loader == null) {
				loader = new AorLoader ();
			}
			loader.AorLoadObj (url,
				delegate(UnityEngine.Object obj) {
					// A failed load returns here without invoking call, so a chained Import
					// sequence silently stops at that step and its final callback never fires.
					if (null == obj) {
						return;
					}

					if (this == null) {
						return;
					}

					// Assumes the loaded object is a TextAsset; the direct cast throws
					// InvalidCastException otherwise.
					call.Invoke((TextAsset)obj);
					loader.Dispose ();
				},
				ELoadType.Default);
		}
		#endregion

		/// <summary>
		/// Must run before queue timers expire; otherwise OnFormationQuequeOver never sends arrival
		/// requests.
		/// </summary>
		public void Init()
		{
			Main.Inst.GlobalEvent.AddEvent (MSGQueueState.QueueTimerOver, OnFormationQuequeOver);
		}

		public void SetMapDataUIIcon(MapTileData tileData,AorRawImage image)
		{
			image.LoadImage (tileData.UIIconPath);
		}

		/// <summary>
		/// 获取地图数据  考虑 战争迷雾  需要迷雾显示
		/// </summary>
		/// <param name="pos">Position.</param>
		/// <param name="needInFog">If set to <c>true</c> 是否需要迷雾显示 默认需要.</param>
		public MapTileData GetMapTileData(int pos, bool needInFog = true)
		{

			// Returns null when the key is absent. It also returns null when needInFog is false,
			// even if a tile is stored at that key.
			MapTileData data = null;

			if (TileDataMap != null && TileDataMap.ContainsKey (pos)) {
				if (needInFog) {
					data = TileDataMap [pos];
				}
			}
			return data;
		}

		/// <summary>
		/// The key comes from the tile's own u and v, so a tile always replaces whatever was stored
		/// at its coordinates.
		/// </summary>
		public void UpdateTileDataMap(MapTileData _data)
		{
			int key = MapUtils.UVToInt (_data.u, _data.v);
			if (TileDataMap == null) {
				TileDataMap = new Dictionary<int, MapTileData> ();
			}
			// A None tile clears the cell rather than being stored, so TileDataMap holds no
			// entries of type None from this path.
			if (_data.Type == MapInfoType.None) {
				if (TileDataMap.ContainsKey (key)) {
					TileDataMap.Remove (key);
				}
			} else {
				TileDataMap [key] = _data;
			}
		}

		/// <summary>
		/// Returns a new list copied from the dictionary values; adding to or removing from it does
		/// not change TileDataMap.
		/// </summary>
		public List<MapTileData> GetAllTileDataMap()
		{
			if (TileDataMap == null) {
				TileDataMap = new Dictionary<int, MapTileData> ();
			}
			List<MapTileData> lists = new List<MapTileData>();
			lists.AddRange (TileDataMap.Values);
			return lists;
		}

        /// <summary>
        /// 废弃了  使用logindata 和 deltadata 反馈的  showtile字段
        /// 目前  getShowId 由于showtile可能为0 需要反馈作为最后的保底
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        public string GetIconPath(int terrainType, bool withOutTerrain = false)
		{
			// With withOutTerrain set, only the base folder is returned.
			string result = "Texture/MapIcons/";

			if (withOutTerrain) {
				return result;
			}
			// Terrain 1, 2 and 3 pick a subfolder; any other value logs an error and falls back to
			// the Grass folder.
			switch(terrainType){
			case 1:
				result += "Lava/";
				break;
			case 2:
				result += "Snow/";
				break;
			case 3:
				result += "Grass/";
				break;
            default:
				Debug.LogError ("abnormal data");
				result += "Grass/";
				break;
			}

			return result;
		}

		/// <summary>
		/// Returns the static grid byte at (u, v). Non-logical coordinates carry a 10-cell border,
		/// so their valid range is 10..uvLength+9.
		/// </summary>
		public byte GetDataForUV(int u,int v,bool islogicUV = true)
		{
			if (!islogicUV) {
				// A border cell outside that range returns 249 where u is even and v−1 is even,
				// and 0 otherwise.
				if (u < 10 || v < 10 || u > uvLength + 9 || v > uvLength + 9) {
					if (u %2 == 0 && (v - 1) % 2 == 0){
						return 249;
					}
					return 0;
				}
				// Shifts into logical space: non-logical (15, 20) becomes logical (5, 10).
				u -= 10;
				v -= 10;
			}
			// Logical cells off the grid use the same even/odd rule as the border.
			if (IsOutArea (u, v)) {
				if (u %2 == 0 && (v - 1) % 2 == 0){
					return 249;
				}
				return 0;
			}
			// Row-major index: (3, 2) reads element 2·1000 + 3 = 2003. This needs TileMapData to
			// be loaded.
			return TileMapData.data[v * uvLength + u];
		}

		public bool IsOutArea(int u,int v)
		{
			// The upper bounds are exclusive: 999 is inside and 1000 is outside.
			return (u < 0 || v < 0 || u >= MapModel.uvLength || v >= MapModel.uvLength);
		}

		/// <summary>
		/// 这个方法是根据设计占位的信息结合east.need和west.need两个值编写的算法
		/// </summary>
		/// <returns>The near none.</returns>
		public Vector2 FindMyCityNearNone(){

			// Walks a square spiral outward from the city until FindTileMapData reports an empty
			// point. Leg lengths grow 1, 1, 2, 2, 3, 3…, and direction alternates +,+ then −,−.
			// From (50, 50) it visits (51,50), (51,51), then (50,51), (49,51), (49,50), (49,49),
			// and so on. The delegate captures ii, x, y and result, so setting ii to −1 inside it
			// ends the outer loop. If nothing is found, result stays at (0, 0).
			int x = (int)myCityMapPos.x;
			int y = (int)myCityMapPos.y;

			Vector2 result = new Vector2 (0, 0);

			//获取非点位数据 扫描半径 ; 首先以1半径搜索，命中返回，未命中以2半径搜索。。以此类推
			for (int ii = 1; ii > 0; ii++) {

				//获取当前扫描半径步进方向
				int step = (ii % 2 != 0) ? 1 : -1;

				///扫描半径上是否存在合理的空点位
				Func<bool,bool> checkRad = delegate(bool isX) {

					// Runs ii steps along one axis, moving x or y permanently, so the next leg
					// continues from where this one stopped.
					for (int i = 0; i < ii; i++) {
						if (isX) {
							x += step;
							// Reaching a border clamps the coordinate and abandons the rest of
							// this leg.
							if (x < 0 || x >= uvLength){
								x = Mathf.Clamp(x, 0, uvLength);
								break;
							}

							TileMapData45R data = FindTileMapData (x, y);
							if (TileMapData.IsNonePoint(data.spriteId)) {
								result.x = data.u;
								result.y = data.v;
								// After a hit, the second checkRad call sees ii = −1 and does
								// nothing, so the result cannot be overwritten. The outer ii++
								// then makes ii 0 and the loop exits.
								ii = -1;
								break;
							}

						} else {

							y += step;
							if (y < 0 || y >= uvLength){
								y = Mathf.Clamp(y, 0, uvLength);
								break;
							}

							TileMapData45R data = FindTileMapData (x, y);
							if (TileMapData.IsNonePoint(data.spriteId)) {
								result.x = data.u;
								result.y = data.v;
								ii = -1;
								break;
							}
						}
					}
					return true;
				};

				//X轴半径扫描
				checkRad (true);
				//Y轴半径扫描
				checkRad (false);
			}
			return result;
		}

		public TileMapData45R FindTileMapData(int u,int v)
		{
			// By default the result describes the requested cell and its own byte.
			TileMapData45R data = new TileMapData45R ();

			byte val = GetDataForUV (u, v);

			data.u = u;
			data.v = v;
			data.spriteId = val;

			// Only bytes 0 and 250 trigger the search for a larger sprite covering this cell; any
			// other value is returned as is.
			switch (val) {

			case 0:
			case 250:

				byte checkVal = 0;

				bool checkLeftUp = false;
				bool checkRightUp = false;
				bool checkLeftDown = false;

				// Scans up to 5 rings toward lower u and higher v. Each ring ii checks the
				// diagonal (u−ii, v+ii), the column (u−ii, v+jj) and the row (u−jj, v+ii) for jj <
				// ii.
				for (int ii = 1; ii < 6; ii++) {

					if (checkLeftUp && checkRightUp && checkLeftDown) {
						break;
					}

					// Example: if (10, 10) holds 0 and (9, 11) holds a sprite of size 2, ring 1
					// finds size 2 > 1 here and returns u = 9, v = 11 with that sprite id.
					if (!checkLeftUp) {
						//左上
						checkVal = GetDataForUV (u - ii, v + ii);
						if (checkVal != 0) {
							// A sprite covers this cell only if its size exceeds the ring distance
							// ii; a smaller non-zero sprite instead closes this direction for the
							// remaining rings.
							if (TileMapData.GetDataSpriteSize(checkVal) > ii) {
								data.u = u - ii;
								data.v = v + ii;
								data.spriteId = checkVal;
								return data;
							}
							checkLeftUp = true;
						}
					}

					if (!checkRightUp || !checkLeftDown) {
						// The column and row are checked together so each ring costs at most 2·ii
						// lookups on top of the diagonal.
						for (int jj = 0; jj < ii; jj++) {

							//左中
							if (!checkRightUp) {
								checkVal = GetDataForUV (u - ii, v + jj);
								if (checkVal != 0) {
									if (TileMapData.GetDataSpriteSize(checkVal) > ii) {
										data.u = u - ii;
										data.v = v + jj;
										data.spriteId = checkVal;
										return data;
									}
									//左上平线检测过线束
									if (jj == 0) {
										// Only a hit at jj == 0 closes a direction; hits further
										// along the line block nothing.
										checkRightUp = true;
									}
								}
							}

							//右中
							if (!checkLeftDown) {
								checkVal = GetDataForUV (u - jj, v + ii);
								if (checkVal != 0) {
									if (TileMapData.GetDataSpriteSize(checkVal) > ii) {
										data.u = u - jj;
										data.v = v + ii;
										data.spriteId = checkVal;
										return data;
									}
									//左上平线检测过线束
									if (jj == 0) {
										checkLeftDown = true;
									}
								}
							}

						}
					}

				}

				// When no covering sprite is found, the cell's own coordinates and byte are
				// returned.
				return data;
			}
			return data;
		}

		/// <summary>
		/// 获取附近包含城池id(不填id或0忽略此项指定)的任意一个城池数据 ,用于地图镜头跳转
		/// </summary>
		/// <param name="u">U.</param>
		/// <param name="v">V.</param>
		/// <param name="queryGridNum">查询指定格数.</param>
		public void HasNearTownData(int u,int v,int queryGridNum, out MiniMapTownData nearestTownData, out bool buttom)
		{
			// Collects the towns of the areas containing the four footprint cells (the same
			// pattern as GetCityAllPosInt). Contains prevents duplicates when cells share an area.
			List<MiniMapTownData> querylist = new List<MiniMapTownData> ();

			//在包含uv的纵横4个点进行搜索
			Action<int,int> collection = delegate(int iu, int iv) {

				// GetTownsForAreaUV returns null for points with no area; those cells add nothing.
				List<MiniMapTownData> templist = GetTownsForAreaUV(iu,iv);
				if(templist==null){
					return;
				}
				for(int i=0;i<templist.Count;i++)
				{
					if(!querylist.Contains(templist[i]))
					{
						querylist.Add(templist[i]);
					}
				}
			};

			collection(u,v);
			collection(u+1,v-1);
			collection(u,v-1);
			collection(u+1,v);

			//获取与查询坐标最近的村庄x,y
			int minDis = int.MaxValue;
			// Stays null when no town was collected.
			nearestTownData = null;
			for(int i=0;i<querylist.Count;i++)
			{
				int iu = querylist[i].config.UVCoord[0];
				int iv = querylist[i].config.UVCoord[1];

				int idis = (int)((iu - u) * (iu - u) + (iv - v) * (iv - v));
				// Compares squared distances, so no square root is needed. Strict < keeps the
				// earlier town on ties.
				if(idis<minDis)
				{
					nearestTownData = querylist[i];
					minDis = idis;
				}
			}

			// Without a nearest town the box spans the whole map, so buttom is true for any in-map
			// point.
			int minU = 0;
			int minV = 0;
			int maxU = 999;
			int maxV = 999;

			if(nearestTownData!=null)
			{
				// The box grows by queryGridNum around a footprint of type−1 extra cells toward +u
				// and −v. A town at (100, 200) with type 3 and queryGridNum 2 gives u 98..104 and
				// v 196..202.
				minU = nearestTownData.config.UVCoord[0] - queryGridNum;
				minV = nearestTownData.config.UVCoord[1] - (nearestTownData.config.type - 1) - queryGridNum;
				maxU = nearestTownData.config.UVCoord[0] + (nearestTownData.config.type - 1) + queryGridNum;
				maxV = nearestTownData.config.UVCoord[1] + queryGridNum;
			}

			//查询坐标是否在区域取值内
			Func<int,int,bool> checkFunc = delegate(int iu, int iv) {
				return (
					iu>=minU && iu<=maxU 
					&& iv>=minV && iv<=maxV
				);
			};

			// buttom reports whether the queried point itself falls in that box.
			buttom = checkFunc(u,v);
		}
		
		/// <summary>
		/// 获取主城 - 当前地块 逻辑坐标距离 欧几里得
		/// </summary>
		/// <returns>The distance m y city a nd cur.</returns>
        /// <param name="mapTileView">Map tile view.</param>
        /// <param name="data">Data.</param>
        public int GetDistance_MyCityAndCur (MapTileView mapTileView, TileMapData45R data) {

            // mapTileView is only validated here. Note that the index check uses > uvLength, so an
            // index equal to 1000 passes.
            if (mapTileView == null || mapTileView.dmCore == null || mapTileView.logicIndexU > MapModel.uvLength || mapTileView.logicIndexV > MapModel.uvLength) {
                return int.MaxValue;
            }

			Vector2 _centerPo = new Vector2 (MyCityPosX,MyCityPosY);
			Vector2 _logicV = new Vector2 (data.u,data.v);
			// Rounded Euclidean distance: city (0, 0) to tile (3, 4) gives 5.
			int dis = Mathf.RoundToInt (Vector2.Distance (_centerPo,_logicV));

			return dis;
            
		}

		/// <summary>
		/// 获取视野中心点与目标地块坐标 逻辑坐标距离 欧几里得
		/// </summary>
		/// <returns>The distance m y city a nd cur.</returns>
		/// <param name="mapTileView">Map tile view.</param>
		/// <param name="data">Data.</param>
		public int GetDistance_ViewCenterAndCur(MapTileView mapTileView, TileMapData45R data)
		{
			// Same validation as GetDistance_MyCityAndCur.
			if(mapTileView == null || mapTileView.dmCore == null || mapTileView.logicIndexU > MapModel.uvLength || mapTileView.logicIndexV > MapModel.uvLength){
				return int.MaxValue;
			}

			// A tile with no live view entry is treated as infinitely far away.
			TileShowInfo input = mapTileView.GetLiveTile (data.u,data.v,true);
			if (input == null) {
				return int.MaxValue;
			}
			Vector2 _dataUV = new Vector2 (data.u,data.v);
			// The tile point is shifted by 0.63 on v before measuring.
			_dataUV.y += 0.63f;

			Vector2 viewCenter = new Vector2 (mapTileView.logicIndexU,mapTileView.logicIndexV);
			// Rounds up: tile (10, 10) against center (10, 12) measures from (10, 10.63), a
			// distance of 1.37, which becomes 2.
			return Mathf.CeilToInt (Vector2.Distance (_dataUV, viewCenter));
		}

		public int GetTileDataInTownArea(TileMapData45R data){
            // Returns 1 when the tile shares the city's town-area id and 0 otherwise. Two off-map
            // points both yield −1 and so count as matching.
            int nid = GetTownAreaIdForUV(data.u, data.v);
            int myCityId = GetTownAreaIdForUV((int)myCityMapPos.x, (int)myCityMapPos.y);
			return (nid == myCityId) ? 1 : 0;
		}

		public HonorCore.Config.Config GetMapInfoConfig(MapInfoType infoType,int detailType, int lv = 1)
		{
			// Monster kinds all search MapMonsterConfig; resources search MapResourseConfig. The
			// first match in sid order is returned.
			switch (infoType) {
				
				case MapInfoType.monster:
				case MapInfoType.monsterBoss:
				case MapInfoType.TeamBoss:
					long[] monsterSids = ConfigManager.Instance.GetConfigSidDic<MapMonsterConfig> ();
					for (int i = 0; i < monsterSids.Length; i++) 
					{
						MapMonsterConfig tempConfig = ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig> (monsterSids[i]);
						// Monsters match on detailType only; lv is not consulted.
						if (tempConfig.type == detailType) 
						{
							return tempConfig;
						}
					}
					return null;
				
				case MapInfoType.resource:
					long[] resSids = ConfigManager.Instance.GetConfigSidDic<MapResourseConfig> ();
					for (int i = 0; i < resSids.Length; i++) 
					{
						MapResourseConfig tempConfig = ConfigManager.Instance.GetConfigFromDic<MapResourseConfig> (resSids[i]);
						// Resources must match both level and resource type.
						if (tempConfig.Lv == lv && (int)tempConfig.ResType == detailType) 
						{
							return tempConfig;
						}
					}
					return null;

					default:
						return null;
			}
		}
		public MapInfoType GetSameMapInfoType(MapInfoType mapInfoType)
		{
			// Collapses the three monster kinds to monster; every other value comes back
			// unchanged.
			switch (mapInfoType) {
			case MapInfoType.monster:
			case MapInfoType.monsterBoss: 
			case MapInfoType.TeamBoss:
				return MapInfoType.monster;
			case MapInfoType.resource:
				return MapInfoType.resource;
			case MapInfoType.role_show:
				return MapInfoType.role_show;
			}
			return mapInfoType;
		}

		/// <summary>
		/// 我的地图驻军部队数据集合
		/// </summary>
		/// <value>The my army datas.</value>
		public List<MapArmyData> MyArmyDatas
		{
			get{
				// Builds a new filtered list on every read.
				return AllMapArmyDatas.FindAll (army =>  army.IsMineArmy);
			}	
		}

		/// <summary>
		/// Holds both own armies and others added through UpdataMapArmyData, compared by
		/// List.Contains.
		/// </summary>
		public List<MapArmyData> AllMapArmyDatas = new List<MapArmyData> ();

		/// <summary>
		/// 更新部队数据列表信息（初始化两个主推协议行军部队信息）
		/// </summary>
		/// <param name="_data">Data.</param>
		public void UpdataMapArmyDataList(List<MapArmyData> _data)
		{
			// Each item goes through UpdataMapArmyData, which appends it.
			for (int i = 0; i < _data.Count; i++) {
				UpdataMapArmyData (_data[i]);
			}
			// Because the loop appends, Count can only be 0 here when _data was empty. In that
			// case the field takes the caller's list instance.
			if (AllMapArmyDatas.Count == 0) {
				AllMapArmyDatas = _data;
			}
		}

		/// <summary>
		/// 更新单个部队数据信息（两个主推协议行军部队信息）
		/// </summary>
		/// <param name="_data">Data.</param>
		public void UpdataMapArmyData(MapArmyData _data)
		{
			// Only own armies outside the two LookBrid states push their state into
			// FormationManager's entry for armySid.
			if (_data.IsMineArmy && _data.State != FormationState.LookBrid && _data.State != FormationState.LookBrid_GoBack)
			{
                FormationManager.Instance.FormationDic[_data.armySid].UpdateState(_data.State);
			}
			// Tries an update first; if the queue has no matching entry, a new queue item is
			// added.
			if(!MSGQuequeManager.Inst.UpdateMSGQueueData(_data.QueueType, _data,_data.GetMSGQueueItemData()))
			{
				MSGQuequeManager.Inst.AddToMSGQueue(_data.GetMSGQueueItemData());
			}
			// Appends only objects not already present, so repeated updates with the same instance
			// do not duplicate it.
			if (!AllMapArmyDatas.Contains(_data))
			{
				AllMapArmyDatas.Add(_data);
			}
		}

		/// <summary>
		/// 更新部队数据列表信息（其他玩家部队，包括自己联盟，初始化主推协议非行军部队信息）
		/// </summary>
		/// <param name="_data">Data.</param>
		public void UpdataOtherMapArmyDataList(List<MapArmyData> _data)
		{
			for (int i = 0; i < _data.Count; i++) {
				UpdataOtherMapArmyData (_data[i]);
			}
		}

		/// <summary>
		/// 更新单个部队数据信息（其他玩家部队，包括自己联盟，主推协议非行军部队信息）
		/// </summary>
		/// <param name="_data">Data.</param>
		public void UpdataOtherMapArmyData(MapArmyData _data)
		{
			// Other players' armies only refresh queue entries, using the Other queue type and
			// item data; they are not added to AllMapArmyDatas.
			if(!MSGQuequeManager.Inst.UpdateMSGQueueData(_data.OtherQueueType, _data,_data.GetOtherMSGQueueItemData()))
			{
				MSGQuequeManager.Inst.AddToMSGQueue(_data.GetOtherMSGQueueItemData());
			}
		}

		public void ChangeMyCityMapPos(int u,int v)
		{
			//需要刷新地图主城和迷雾
			List<MapTileData> updateList = new List<MapTileData> ();
			// Captures a record for the old city position before the position changes; it is the
			// only entry in the UpdateMapPoint event.
			MapTileData oriData = MapTileData.CreateData (MyCityPosX, MyCityPosY, 0, false);
			updateList.Add (oriData);

			int oldKey = MapUtils.UVToInt (MyCityPosX,MyCityPosY);
			int newKey = MapUtils.UVToInt (u,v);
			// Moving to the same packed position exits early and dispatches no events.
			if(oldKey == newKey){
				return;
			}

			//更新主城坐标
			myCityMapPos = new Vector2 (u,v);

            // Takes whatever tile sits at the old key; this may be null, and null is then stored
            // at the new key.
            MapTileData toRole = GetMapTileData(oldKey);

			//删除新坐标原有数据
			if (TileDataMap == null) {
				TileDataMap = new Dictionary<int, MapTileData> ();
			}
			// An occupied new key is left untouched and only logged.
			if (TileDataMap.ContainsKey (newKey)) {
				Log.Debug(new string[]{"新坐标已有数据，确认是否已更新/n" + newKey.ToString() + "/" + (TileDataMap[newKey]!=null?(TileDataMap[newKey].Type.ToString()):"null")});
			} else { 
	            TileDataMap[newKey] = toRole;
			}

            //删除旧坐标数据
            if (TileDataMap.ContainsKey (oldKey)) {
				// The old key is removed after copying so the tile is not lost before the move.
				TileDataMap.Remove (oldKey);
			}
            
			// The view receives the old-position record first; the city-change notification
			// follows.
			Main.Inst.GlobalEvent.DispatchEvent (eNameUI.UpdateMapPoint, updateList);
			Main.Inst.GlobalEvent.DispatchEvent (eName.OnMineCityPointChange);
		}


		private void OnFormationQuequeOver(object[] arg)
		{
			// arg[0] carries the queue type and arg[2] the payload; other queue types are ignored.
			switch((MSGQueueType)arg [0])
			{
				case MSGQueueType.Formation:
				case MSGQueueType.OtherArmyState:
				case MSGQueueType.LookBrid:
					// The `is` check guards against other payload types in the same queue kinds.
					if (arg [2] is MapArmyData) {
						MapArmyData armyData = arg [2] as MapArmyData;
						// Each listed state either does nothing or notifies the server at
						// originalEndPosInt; states not listed fall through with no request.
						switch (armyData.State) {
						case FormationState.Garrison:
						case FormationState.HelpDefense:
						case FormationState.HelpDefenseAndRole:
						case FormationState.Mapcity_Defense:
						case FormationState.Mapcity_DefenseAndRole:
						case FormationState.Mapcity_DefenseAndDefenderRole:
						case FormationState.NotEdited:
						case FormationState.Mapcity_OtherDefenseAndDefenderRole:
						case FormationState.MapBuidingDefense:
						case FormationState.MapBuidingDefenseAndRole:
						case FormationState.MapBuidingDefenseAndDefenderRole:
							// Stationed or defending states end their timer without a server
							// request.
							break;
						case FormationState.LookBrid:
							// Arrival is reported with the end position as a decimal string plus
							// the ownership flag.
							GameNetBase.getNet<MapNet> ().ArmyArrive (armyData.originalEndPosInt + "", armyData.IsMineArmy, null);
							break;
						case FormationState.March:
							GameNetBase.getNet<MapNet> ().ArmyArrive (armyData.originalEndPosInt + "", armyData.IsMineArmy, null);
							break;
						case FormationState.TransPort:
							GameNetBase.getNet<MapNet> ().ArmyArrive (armyData.originalEndPosInt + "", armyData.IsMineArmy, null);
							break;
						case FormationState.March_GoBack:
							// A patrol's return line uses the city go-back request instead of a
							// plain arrival.
							if (armyData.IsPatrolMarchBackLine ()) {
								GameNetBase.getNet<MapNet> ().ArmyCityGoBack (armyData.originalEndPosInt + "", null);
							} else {
								GameNetBase.getNet<MapNet> ().ArmyArrive (armyData.originalEndPosInt + "", armyData.IsMineArmy, null);
							}
							break;
						case FormationState.LookBrid_GoBack:
							GameNetBase.getNet<MapNet> ().ArmyArrive (armyData.originalEndPosInt + "", armyData.IsMineArmy, null);
							break;
						case FormationState.Collect:
						case FormationState.Patrol:
                        case FormationState.JiJieXingJunZhong:
                        case FormationState.JiJieDengDai:
                        case FormationState.JiJieDaGuai:
							GameNetBase.getNet<MapNet> ().ArmyArrive (armyData.originalEndPosInt + "", armyData.IsMineArmy, null);
							break;
						}
					} 
					break;
			}
		}

        /// <summary>
        /// 获取地图坐标所在区域
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public MapAreaConfig GetAreaForUV(int u, int v)
        {
            // An id of −1 marks an off-map point, and no config lookup is made for it.
            int id = GetAreaIdForUV(u, v);
            if (id == -1)
            {
                return null;
            }
            return ConfigManager.Instance.GetConfigFromDic<MapAreaConfig>(id);
        }

        /// <summary>
        /// 获取地图坐标所在区域id
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public int GetAreaIdForUV(int u, int v)
        {
            // Needs AreaData loaded; a null table throws at Length.
            if (u < 0 || u >= uvLength || v < 0 || v >= uvLength)
            {
                return -1;
            }
            int key = v * uvLength + u;
            // Clamping turns a short table into repeated reads of its last byte instead of an
            // index exception. Byte values give ids 0..255.
            key = Mathf.Clamp(key, 0, (AreaData.Length - 1));
            return AreaData[key];
        }

        /// <summary>
        /// 获取地图坐标所在主城区域id
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public int GetTownAreaIdForUV(int u, int v)
        {
            // Same lookup as GetAreaIdForUV against the town-area table, including −1 for off-map
            // points.
            if (u < 0 || u >= uvLength || v < 0 || v >= uvLength)
            {
                return -1;
            }
            int key = v * uvLength + u;
            key = Mathf.Clamp(key, 0, (TownAreaData.Length - 1));
            return TownAreaData[key];
        }

        public int GetTerrainForUV(int u, int v, bool isLogic = false)
        {
            // Non-logical coordinates lose their 10-cell border first, as in GetDataForUV.
            if (!isLogic)
            {
                u = u - 10;
                v = v - 10;
            }
            // Unlike the area lookups there is no −1 result: coordinates are clamped to
            // 0..uvLength. Non-logical (5, 5) becomes (−5, −5), then (0, 0), and reads key 0.
            u = Mathf.Clamp(u, 0, MapModel.uvLength);
            v = Mathf.Clamp(v, 0, MapModel.uvLength);
            int key = v * uvLength + u;
            // Needs TerrainData loaded.
            key = Mathf.Clamp(key, 0, (TerrainData.Length - 1));
            return TerrainData[key];
        }

        public int GetTypeForUV(int u, int v)
        {
            // Reads the parsed tile grid directly, returning −1 off-map, so tileMapData must be
            // non-null.
            if (u < 0 || u >= uvLength || v < 0 || v >= uvLength)
            {
                return -1;
            }
            return tileMapData.data[v * uvLength + u];
        }
        
        public string GetAreaNameForUV(int u, int v)
        {
            // An empty string signals a point with no area config.
            string result = "";
            MapAreaConfig mapArea = GetAreaForUV(u, v);
            if (mapArea != null)
            {
                result = mapArea.name;
            }
            return result;
        }

		public byte GetMyCityIdForCityLv(){
            // The city's sprite id follows the LordMansion building level.
            int LordMansionLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion);
            return TileMapData.GetIdForCityLv(LordMansionLv);
		}

		//获取所在区域城池数据
		public MapAreaTownConfig GetMapAreaTownForUV(int u,int v,bool needDebug=true)
		{
			// Searches only the towns listed by the point's area.
			MapAreaConfig mapArea = GetAreaForUV(u,v);
			if(mapArea==null)
			{
				return null;
			}
			int[] keys = mapArea.ContainTown;
			for(int i =0;i < keys.Length;i++)
			{
				MapAreaTownConfig tempConfig = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(keys[i]);
				// A town anchor is its +u/−v corner as in GetCityAllPosInt. With the anchor (100,
				// 200) and sprite size 3, the footprint is u 100..102 and v 198..200.
				int subU = u - tempConfig.UVCoord[0];
				int subV = tempConfig.UVCoord[1] - v;
				int townSize = TileMapData.GetDataSpriteSize(tempConfig.mapShowType);
				if (subU>=0 && subV>=0 && subU<townSize && subV<townSize) {
                    return tempConfig;
                }
			}
			// Logs a warning when no footprint contains the point, unless needDebug is false.
			if (needDebug)
			{
				Log.Warning(new string[]{"未找到对应城池坐标:" + u.ToString() + "," + v.ToString()});
			}
			return null;
		}
		//获取所在区域首都数据
		public MapAreaTownConfig GetUVFromMapAreaTown(int u,int v)
		{
			// Returns the first capital listed in the area's town list, or null if there is no
			// area or no capital.
			MapAreaConfig mapArea = GetAreaForUV(u,v);
			if(mapArea==null)
			{
				return null;
			}
			int[] keys = mapArea.ContainTown;
			for(int i =0;i < keys.Length;i++)
			{
				MapAreaTownConfig tempConfig = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(keys[i]);
				if (tempConfig.IsCapital) {
					return tempConfig;
				}
			}
			return null;
		}

		//根据所在小城池区域获取主城池数据
		public MapAreaTownConfig GetUVFromMapAreaInSmallTown(int u,int v)
		{
            // Scans every town config for one whose townAreaId equals the point's id; an off-map
            // −1 is compared the same way.
            int townAreaId = GetTownAreaIdForUV(u, v);
			long[] keys = ConfigManager.Instance.GetConfigSidDic<MapAreaTownConfig>();
            for (int i = 0; i < keys.Length; i++)
            {
                MapAreaTownConfig tempConfig = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(keys[i]);
                if (tempConfig.townAreaId == townAreaId)
                {
                    return tempConfig;
                }
            }
            return null;
		}
		//获取所在区域城池集合
		public List<MiniMapTownData> GetTownsForAreaUV(int u,int v,bool isExcludeMineTown=false)
		{
			// Returns null when the point has no area, but an empty list when the area has no
			// matching towns; callers test both.
			List<MiniMapTownData> Res = new List<MiniMapTownData>();
			MapAreaConfig mapArea = GetAreaForUV(u,v);
			if(mapArea==null)
			{
				return null;
			}
			int[] keys = mapArea.ContainTown;
			for(int i =0;i < keys.Length;i++)
			{
				MiniMapTownData data = MapTownModel.Instance.TownDataS[keys[i]];
				// With isExcludeMineTown false every town is kept; with it true, towns flagged
				// IsOurTown are skipped.
				if(!isExcludeMineTown || !data.IsOurTown)
					Res.Add(data);
			}
			return Res;
		}

		/// <summary>
		/// 根据子城池id查找主城池id
		/// </summary>
		/// <returns>The main town by child town.</returns>
		/// <param name="citysid">Citysid.</param>
		public long GetMainTownByChildTown(long citysid){
			// Finds the capital of the area containing the child town's own coordinates; returns 0
			// when that area lists no capital.
			MapAreaTownConfig data = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig> (citysid);
			MapAreaConfig mapArea = GetAreaForUV(data.UVCoord[0],data.UVCoord[1]);
			for(int i=0;i<mapArea.ContainTown.Length;i++){
				long cid = mapArea.ContainTown [i];
				MapAreaTownConfig item = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig> (cid);
				if (item.IsCapital) {
					return cid;
				}
			}
			return 0;
		}

		/// <summary>
		/// 清除所有前端地图数据
		/// </summary>
		public void ClearData () {
			// Empties the dictionary but keeps the instance.
			if (TileDataMap != null) {
				TileDataMap.Clear();
			}
        }

		/// <summary>
		/// 主城更新位置 清空过去三格以前的所有脏数据
		/// </summary>
		/// <param name="map">Map.</param>
		/// <param name="u">U.</param>
		/// <param name="v">V.</param>
		public void ClearDataForPos(MapTileView map, int u, int v) {

			// Separate centers for ordinary tiles (size argument 5) and building tiles (size
			// argument 10) so each is compared in its own logic space.
			Vector2 centerLogic = MapUtils.GetLogicPos(u, v, 5);//img centerpoint
			Vector2 centerLogicBuilding = MapUtils.GetLogicPos(u, v, 10);//img centerpoint

			// Iterates a copy of the keys because entries are removed while looping.
			List<int> listKeys = new List<int>(TileDataMap.Keys);
			for (int i = 0; i < listKeys.Count; i++) {

				int key = listKeys[i];
                MapTileData data = TileDataMap[key];
                if (data != null) {
                    Vector2 center = centerLogic;
                    Vector2 target = data.LogicPos;

                    if (data is MapTileBuildingData) {
                        center = centerLogicBuilding;
                        target = data.GetLogicPos(10);
                    }

                    // City and town-building tiles are always kept.
                    if (data.Type == MapInfoType.mapcity || data.Type == MapInfoType.TownBuilding) {
                        continue;
                    }

                    // Manhattan distance in logic space: center (50, 50) against (51.5, 50.5)
                    // gives 2 and the tile is kept, while (53, 50) gives 3 and it is cleared.
                    float dis = Mathf.Abs(center.x - target.x) + Mathf.Abs(center.y - target.y);
                    if (dis <= 2f) {
                        continue;
                    }

                    // Non-resource tiles are blanked in the view with sprite 0 before removal;
                    // resource tiles are removed without a view update.
                    if (!(data is MapTileResourceData)) {
                        Vector2 uv = MapUtils.StrToUV(key.ToString());
                        map.UpdateTileData(0, (int)uv.x, (int)uv.y, true);
                    }
                }
                // Every entry reaching here, including null ones, is dropped from the dictionary.
                TileDataMap.Remove(key);
            }
        }

        public void ClearDataForReconnect (MapTileView map) {
			// Iterates a copy of the keys so removal during the loop is allowed.
			List<int> listKeys = new List<int>(TileDataMap.Keys);
			for (int i = 0; i < listKeys.Count; i++) {
				int key = listKeys[i];
                MapTileData data = TileDataMap[key];
				// Town tiles and null entries survive; everything else is removed and redrawn.
				if (data != null && !(data is MapTileTownData)) {
                    TileDataMap.Remove(key);
                    if (data.u == 56 && data.v == 128) {
                        HonorCore.Log.Debug(new string[] { "" });
                    }
                    if (data.u == 57 && data.v == 129) {
                        HonorCore.Log.Debug(new string[] { "" });
                    }
                    // Non-resource tiles are redrawn with their own sprite id; resource tiles are
                    // reset to 0.
                    if (!(data is MapTileResourceData)) {
                        map.UpdateTileData((byte)data.spriteId, data.u, data.v, true);
                    }else {
                        map.UpdateTileData(0, data.u, data.v, true);
                    }
                }
            }
        }

		/// <summary>
		/// Base speed for army to move to target piont in map. 
		/// </summary>
		/// <returns>The army position move to piont cost time.</returns>
		/// <param name="armySid">Army sid.</param>
		/// <param name="target">Target.</param>
		public int ArmyPosMoveToPiontCostTime(int armySid,Vector2 target){
			// Travel time from the city is distance × MapNorSize / speed, truncated. A distance of
			// 10, MapNorSize 100 and speed 50 give 20.
			FormationData fData = FormationManager.Instance.FormationDic [armySid];
            //按逻辑没有pve行军
            double speed = FormationManager.Instance.FormationDic[armySid].GetNowSpeed(MapInfoType.mapcity,false);
			int mapDefaultShowNum = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.MapNorSize));
			// Defending city armies report zero cost, though their speed is still read first.
			if (fData.ArmyData != null && fData.ArmyData.State == FormationState.Mapcity_Defense)
				return 0;
			return (int)(Vector2.Distance(myCityMapPos, target) * mapDefaultShowNum / speed);
		}
		/// <summary>
		/// Base speed for army to move to target piont in map. 
		/// </summary>
		/// <returns>The army move to piont cost time.</returns>
		/// <param name="armySid">Army sid.</param>
		/// <param name="target">Target.</param>
		public int ArmyMoveToPiontCostTime(int armySid,Vector2 target){

            // Speed depends on what occupies the target cell.
            MapInfoType type = MapUtils.GetMapInfoTypeByUV(target);
            double speed = FormationManager.Instance.FormationDic[armySid].GetNowSpeed(type,false);

            int mapDefaultShowNum = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.MapNorSize));
			return (int)(Vector2.Distance(myCityMapPos, target) * mapDefaultShowNum / speed);
		}
		//移动行军根据自定义std512地图尺寸及自定义pve行军速度
		public int ArmyMoveToPiontCostTime(int armySid,Vector2 target,bool _isPve){
			// Uses MapInfoType.None and passes the caller's PvE flag to the speed lookup.
			double speed = FormationManager.Instance.FormationDic[armySid].GetNowSpeed(MapInfoType.None,_isPve);
            int mapDefaultShowNum = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.MapNorSize));
			return (int)(Vector2.Distance(myCityMapPos, target) * mapDefaultShowNum / speed);
		}
		/// <summary>
		/// 单位距离像素/速度值得到任意起点到任意终点行军时长
		/// </summary>
		/// <returns>The move to piont cost time.</returns>
		/// <param name="speed">Speed.</param>
		/// <param name="target">Target.</param>
		public int GetMoveToPiontCostTime(float speed,Vector2 start, Vector2 target){
			// The same formula as the other cost methods, but from an arbitrary start and with a
			// caller-supplied speed.
			int mapDefaultShowNum = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.MapNorSize));
			return (int)(Vector2.Distance(start, target) * mapDefaultShowNum / speed);
		}

		/// <summary>
		/// Base speed for eagletower look brid.
		/// </summary>
		/// <returns>The army move to piont cost time.</returns>
		/// <param name="target">Target.</param>
		public int LookBridMoveToPiontCostTime(Vector2 target){
			// The eagle-tower base speed is parsed as an integer from global definitions.
			double speed = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.EagleTowerBaseSpeed));
			int mapDefaultShowNum = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.MapNorSize));
			return (int)(Vector2.Distance(myCityMapPos, target) * mapDefaultShowNum / speed);
		}

		/// <summary>
		/// 采集召回（触发队列执行完毕，已到采集终点，部队归位）
		/// </summary>
		/// <param name="formationSid">Formation sid.</param>
		public void RecallFormation_ResourceCollect(int formationSid){
			// Does nothing when the formation has no Formation queue entry.
			MSGQueueItemData queueItemData = MSGQuequeManager.Inst.GetMSGQueue (formationSid, MSGQueueType.Formation);
			if (queueItemData != null) {
				MapArmyData _ArmyData =  (MapArmyData)queueItemData.Arg;
				MapResourseConfig resconfig = TileMapData.GetResConfig((int)_ArmyData.endPosInfo);

				// The collected amount arrives through a callback, and only then is the confirm
				// dialog shown with it.
				_ArmyData.CalcNowCollectCount (queueItemData.SpendTime, delegate(int num) {
					string endPos = _ArmyData.endPosInt.ToString();
					PopViewManager.Instance.ShowConfirmView (
					Lang.get ("Map_Army_Tip10", 
						StringUtils.GetChineseNumDesc (_ArmyData.armySid),
						Lang.get (((ResType)(int)resconfig.output [0]).ToString ()),
						num), "", "", delegate(object[] objs) {

							// The request is sent only after the player confirms.
							GameNetBase.getNet<MapNet>().CollectRecall(_ArmyData.armySid,_ArmyData.endPosInt.ToString (),(object msg) =>
							{
								GameAudioManager.Inst.PlayAudioByID(94);
								MSGQueueItemData itemData = MSGQuequeManager.Inst.GetMSGQueue(_ArmyData.armySid,MSGQueueType.Formation);
								// The queue is looked up again at reply time. The entry is removed
								// only if it is still in Collect state.
								if(itemData != null  && ((MapArmyData)itemData.Arg).State == FormationState.Collect)
								{
									MSGQuequeManager.Inst.RemoveFromMSGQueue(_ArmyData.armySid, MSGQueueType.Formation);
								}
								// Remaining own collecting armies at the same end position decide
								// whether the recall view closes or refreshes.
								List<int> armyIds = MapFuncMenuManage.Inst.GetMineArmyIds(endPos,FormationState.Collect);
								if(armyIds.Count <= 0)
								{
									FormationRecallModel.Instance.CloseView();
								}else{
									FormationRecallModel.Instance.RefreshView(armyIds);
								}
							});

						});
				});
			}
		}
		/// <summary>
		/// 根据队列获取采集完成前已经采集时间
		/// </summary>
		/// <returns>The resource collect_ time.</returns>
		/// <param name="formationId">Formation id.</param>
		public string GetResourceCollect_Time(int formationId)
		{
			// Expects a queue entry for formationId; a missing one throws a NullReferenceException
			// at SpendTime.
			MSGQueueItemData queueItemData = MSGQuequeManager.Inst.GetMSGQueue (formationId, MSGQueueType.Formation);

			return Lang.get ("Map_Recall_Tip_1", TimeUtils.GetTimeChineseDescWithDay(queueItemData.SpendTime));
		}
		/// <summary>
		/// 根据当前队列数据计算已收获的资源数
		/// </summary>
		/// <returns>The resource collect_ award.</returns>
		/// <param name="formationId">Formation id.</param>
		public string GetResourceCollect_Award(int formationId)
		{
			MSGQueueItemData queueItemData = MSGQuequeManager.Inst.GetMSGQueue (formationId, MSGQueueType.Formation);
			// Returns an empty string when the formation has no queue entry.
			if (queueItemData != null) {
				MapArmyData _ArmyData =  (MapArmyData)queueItemData.Arg;
				MapResourseConfig resconfig = TileMapData.GetResConfig((int)_ArmyData.endPosInfo);

				// The resource name key comes from the ResType name of the config's first output.
				return Lang.get("Map_Recall_Tip_2", 
					Lang.get(((ResType)(int)resconfig.output[0]).ToString()),
					_ArmyData.GetNowCollectCount(queueItemData.SpendTime));
			}
			return "";
		}
		/// <summary>
		/// 城防召回（触发队列执行完毕，已返回主城大厅）
		/// </summary>
		/// <param name="formationSid">Formation sid.</param>
		public void RecallFormation_CityDefence(int formationSid){
			// Does nothing when the formation has no queue entry.
			MSGQueueItemData queueItemData = MSGQuequeManager.Inst.GetMSGQueue (formationSid, MSGQueueType.Formation);
			if (queueItemData != null) {
				MapArmyData _ArmyData =  (MapArmyData)queueItemData.Arg;
				// Only city-defense or patrol armies may be recalled here; others get a short
				// floating tip.
				if(_ArmyData.State != FormationState.Mapcity_Defense
                   && _ArmyData.State != FormationState.Patrol
                   ){
					PopViewManager.Instance.ShowFloatView(Lang.get("Map_Recall_Tip_7"),0.5f);
					return;
				}
				MapResourseConfig resconfig = TileMapData.GetResConfig((int)_ArmyData.endPosInfo);
				int num = _ArmyData.GetNowCollectCount (queueItemData.SpendTime);
				string endPos = _ArmyData.originalEndPosInt.ToString();
				PopViewManager.Instance.ShowConfirmView (Lang.get ("Map_Recall_Tip_3"), "", "", delegate(object[] objs) {

					// The state is checked again on confirm because it can change while the dialog
					// is open.
					if(_ArmyData.State != FormationState.Mapcity_Defense
                       && _ArmyData.State != FormationState.Patrol){
						PopViewManager.Instance.ShowFloatView(Lang.get("Map_Recall_Tip_7"),0.5f);
						return;
					}

					// City-defense recall addresses originalEndPosInt, and the remaining-army
					// lookup below uses the same position.
					GameNetBase.getNet<MapNet>().MapCityArmyRecall(_ArmyData.armySid,_ArmyData.originalEndPosInt.ToString (),(object msg) =>
					{
						GameAudioManager.Inst.PlayAudioByID(94);
						PopViewManager.Instance.ShowFloatView(Lang.get("Map_Recall_Tip_4"),0.5f);
						MSGQueueItemData itemData = MSGQuequeManager.Inst.GetMSGQueue(_ArmyData.armySid,MSGQueueType.Formation);
						// The queue entry is removed only if it is still in Mapcity_Defense state.
						if(itemData!=null && ((MapArmyData)itemData.Arg).State == FormationState.Mapcity_Defense)
						{
							MSGQuequeManager.Inst.RemoveFromMSGQueue(_ArmyData.armySid, MSGQueueType.Formation);
						}
						//召回成功后判断驻防列表里是否还有剩余部队，没有剩余则关闭界面，有剩余驻防部队则更新界面
						  List<int> armyIds = MapFuncMenuManage.Inst.GetMineArmyIds(endPos,FormationState.Mapcity_Defense);
						// Close the recall view when no own defenders remain at the position;
						// otherwise refresh it with the remaining ids.
						if(armyIds.Count <= 0)
						{
						       FormationRecallModel.Instance.CloseView();
						}else{
						       FormationRecallModel.Instance.RefreshView(armyIds);
						}

					});
				});
			}
		}
		/// <summary>
		/// 驻防召回（触发队列执行完毕，已返回主城大厅）
		/// </summary>
		/// <param name="formationSid">Formation sid.</param>
		public void RecallFormation_HelpDefence(int formationSid){
			// Has no state pre-check; the request carries only the army id.
			MSGQueueItemData queueItemData = MSGQuequeManager.Inst.GetMSGQueue (formationSid, MSGQueueType.Formation);
			if (queueItemData != null) {
				MapArmyData _ArmyData =  (MapArmyData)queueItemData.Arg;
				MapResourseConfig resconfig = TileMapData.GetResConfig((int)_ArmyData.endPosInfo);
				int num = _ArmyData.GetNowCollectCount (queueItemData.SpendTime);
				string endPos = _ArmyData.endPosInt.ToString();
				PopViewManager.Instance.ShowConfirmView (Lang.get ("Map_Recall_Tip_3"), "", "", delegate(object[] objs) {

					// On reply, the entry is removed only if it is still HelpDefense, and the view
					// follows the own HelpDefense armies at endPosInt.
					GameNetBase.getNet<MapNet>().AarrisonRecall(_ArmyData.armySid,(object msg) =>
					{
						GameAudioManager.Inst.PlayAudioByID(94);
						PopViewManager.Instance.ShowFloatView(Lang.get("Map_Recall_Tip_4"),0.5f);
						MSGQueueItemData itemData = MSGQuequeManager.Inst.GetMSGQueue(_ArmyData.armySid,MSGQueueType.Formation);
						if(itemData!=null && ((MapArmyData)itemData.Arg).State == FormationState.HelpDefense)
						{
							MSGQuequeManager.Inst.RemoveFromMSGQueue(_ArmyData.armySid, MSGQueueType.Formation);
						}
						List<int> armyIds = MapFuncMenuManage.Inst.GetMineArmyIds(endPos,FormationState.HelpDefense);
						if(armyIds.Count <= 0)
						{
							FormationRecallModel.Instance.CloseView();
						}else{
							FormationRecallModel.Instance.RefreshView(armyIds);
						}
					});
				});
			}
		}
		/// <summary>
		/// 驻防-形象站召回（触发队列执行完毕，已返回主城大厅）
		/// </summary>
		/// <param name="formationSid">Formation sid.</param>
		public void RecallFormation_HelpDefenceAndRoleStation(int formationSid){
			// Same request and HelpDefense checks as RecallFormation_HelpDefence.
			MSGQueueItemData queueItemData = MSGQuequeManager.Inst.GetMSGQueue (formationSid, MSGQueueType.Formation);
			if (queueItemData != null) {
				MapArmyData _ArmyData =  (MapArmyData)queueItemData.Arg;
				MapResourseConfig resconfig = TileMapData.GetResConfig((int)_ArmyData.endPosInfo);
				int num = _ArmyData.GetNowCollectCount (queueItemData.SpendTime);
				string endPos = _ArmyData.endPosInt.ToString();
				PopViewManager.Instance.ShowConfirmView (Lang.get ("Map_Recall_Tip_3"), "", "", delegate(object[] objs) {

					GameNetBase.getNet<MapNet>().AarrisonRecall(_ArmyData.armySid,(object msg) =>
						{
							GameAudioManager.Inst.PlayAudioByID(94);
							PopViewManager.Instance.ShowFloatView(Lang.get("Map_Recall_Tip_4"),0.5f);
							MSGQueueItemData itemData = MSGQuequeManager.Inst.GetMSGQueue(_ArmyData.armySid,MSGQueueType.Formation);
							if(itemData != null  && ((MapArmyData)itemData.Arg).State == FormationState.HelpDefense)
							{
								MSGQuequeManager.Inst.RemoveFromMSGQueue(_ArmyData.armySid, MSGQueueType.Formation);
							}

							List<int> armyIds = MapFuncMenuManage.Inst.GetMineArmyIds(endPos,FormationState.HelpDefense);
							if(armyIds.Count <= 0)//召回成功后判断驻防列表里是否还有剩余部队，没有剩余则关闭界面，有剩余驻防部队则更新界面
							{
								FormationRecallModel.Instance.CloseView();
							}else{
								FormationRecallModel.Instance.RefreshView(armyIds);
							}

						});
				});
			}
		}
		/// <summary>
		/// 根据队列信息获取驻防要塞已驻防总时长
		/// </summary>
		/// <returns>The help defence_ desc1.</returns>
		/// <param name="formationId">部队id.</param>
		public string GetHelpDefence_Desc1(int formationId)
		{
			// Expects a queue entry; a missing one throws a NullReferenceException at StartTime.
			MSGQueueItemData md = MSGQuequeManager.Inst.GetMSGQueue (formationId, MSGQueueType.Formation);
			long _cost = 0;
			// Elapsed time is the current Unix time minus the queue start time.
			_cost = TimeKit.GetNowUnixTime () - md.StartTime;
			return Lang.get ("Map_Recall_Tip_9", TimeUtils.GetTimeChineseDescWithDay(_cost));
		}
		/// <summary>
		/// 根据队列信息获取驻防要塞驻防过程中收获的贡献值
		/// </summary>
		/// <returns>The help defence_ desc2.</returns>
		/// <param name="formationId">部队id.</param>
		public string GetHelpDefence_Desc2(int formationId)
		{
			// Always returns an empty string.
			return "";
		}

		/// <summary>
		/// 更新放弃城池倒计时队列
		/// </summary>
		/// <param name="id">城池id.</param>
		/// <param name="sociatyUid">军团uid.</param>
		/// <param name="abandonTime">放弃开始时间，0表示取消.</param>
		public void UpdateMapCityAbandonTime(long id, string sociatyUid, int abandonTime)
		{
			// A zero time cancels the countdown queue for this city.
			if (abandonTime == 0) {
				MSGQuequeManager.Inst.RemoveFromMSGQueue (id, MSGQueueType.GivingUpCity);
			}
			// For the player's own legion the method ends here, after any cancellation.
			if (SociatySystemModel.Inst.HasSociaty () && SociatySystemModel.Inst.GetMySociatyUid () == sociatyUid) {
				return;
			}
			// Countdown length comes from SociatySystemConfig entry 1.
			int giveUpCityTime = ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig> (1).GiveUpCityTime;
			if (abandonTime != 0) {
				MSGQueueItemData itemData = new MSGQueueItemData ();
				itemData.QueueType = MSGQueueType.GivingUpCity;
				itemData.SID = id;
				itemData.StartTime = abandonTime;
				itemData.NeedTime = giveUpCityTime;
				itemData.LeftTime = itemData.NeedTime;
				// When the countdown ends, the assist request is sent with the id narrowed to int.
				itemData.TimeOverDo = delegate() {
					GameNetBase.getNet<SociatySystemNet> ().AbandonTownAssist ((int)id, sociatyUid);
				};
				// An existing countdown is updated in place instead of being added twice.
				if (MSGQuequeManager.Inst.IsInMSGQueue (id, MSGQueueType.GivingUpCity, null)) {
					MSGQuequeManager.Inst.UpdateMSGQueueData (MSGQueueType.GivingUpCity, id, itemData);
					return;
				}
				MSGQuequeManager.Inst.AddToMSGQueue (itemData);
			}
		}

		/// <summary>
		/// 当前主城是否靠近联盟城区
		/// </summary>
		/// <returns><c>true</c> if this instance is city pos near town area; otherwise, <c>false</c>.</returns>
		/// <param name="u">U.</param>
		/// <param name="v">V.</param>
		/// <param name="size">Size.</param>
		public bool IsCityPosNearTownArea(int u, int v,int size)
		{
			// Towns are fetched once for the anchor's area and shared by all four footprint
			// checks.
			List<MiniMapTownData> result = GetTownsForAreaUV (u, v);
			List<int> cityPosList = GetCityAllPosInt (u, v);
			// Returns true on the first footprint cell adjacent to a town.
			for (int i = 0; i < cityPosList.Count; i++) {
                Vector2 _cityPo = MapUtils.IntToUV(cityPosList[i]);
                if (IsPointNearTownArea((int)_cityPo.x, (int)_cityPo.y, size, result)){
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 判断坐标点与城区是否相邻
		/// </summary>
		/// <returns><c>true</c>, if point near town area was ised, <c>false</c> otherwise.</returns>
		/// <param name="u">U.</param>
		/// <param name="v">V.</param>
		/// <param name="size">Size.</param>
		public bool IsPointNearTownArea(int u, int v,int size,List<MiniMapTownData> _towns=null, bool isNeedMineTown = false)
		{
			// When no list is supplied, towns are fetched for this point; isNeedMineTown is passed
			// as the exclude flag, so true leaves out towns flagged IsOurTown.
			if (_towns == null) {
				_towns = GetTownsForAreaUV (u, v, isNeedMineTown);
			}
			if (_towns == null) {
				return false;
			}
            

            // The point is compared as a packed UVToInt key against each town's neighbour
            // positions for size.
            int _key = MapUtils.UVToInt (u, v);
			for (int i = 0; i < _towns.Count; i++) {
				List<int> posList = _towns [i].GetNaarCityPosListForSize (size);
				if (posList.Exists (_value => _value == _key)) {
					return true;
				}
			}
			return false;
		}

		public MapViewController GetMapViewCotroller()
		{
            HonorFore.GUI.AorUI.AorUIManager uiManager = Main.Inst.GetManager<HonorFore.GUI.AorUI.AorUIManager>();
            // Looks for a child named after MapViewPage under UI layer 0; returns null when that
            // page is not present.
            Transform pageUI = uiManager.GetLayerById(0).Find(Def.eWindowType.MapViewPage.ToString());
			if(pageUI!=null)
			{
				return pageUI.GetComponent<MapViewController> ();
			}
			return null;
		}

		/// <summary>
		/// 处理军团改名，当前建筑刷新
		/// </summary>
		/// <param name="uid">Uid.</param>
		/// <param name="name">Name.</param>
		public  void OnSociatyNameChange(string uid, string name)
		{
            // A disposed model has no tiles to rename.
            if (TileDataMap == null) {
				return;
			}
            // Iterates a copy of the values; the tiles themselves are edited in place.
            List<MapTileData> datas = new List<MapTileData>(TileDataMap.Values);
            for (int i = 0; i < datas.Count; i++) {
                MapTileData tileData = datas[i];
                if (tileData is MapTileRoleData) {
                    MapTileRoleData roleData = tileData as MapTileRoleData;
                    if (roleData.OtherplayerInfo != null && roleData.OtherplayerInfo.armyGroupUid == uid) {
                        roleData.OtherplayerInfo.armyGroupName = name;
                    }
                }else if (tileData is MapTileBuildingData) {
                    MapTileBuildingData bData = tileData as MapTileBuildingData;
                    if (bData.SocUid == uid) {
                        bData.SocName = name;
                    }
                }else if (tileData is MapTileTownData) {
                    MapTileTownData townData = tileData as MapTileTownData;
                    if (townData.armyGroupUid == uid) {
                        townData.armGroupName = name;
                    }
                }else if (tileData is MapTileMonsterBossData) {
                    MapTileMonsterBossData bossData = tileData as MapTileMonsterBossData;
                    if (bossData.SociatyUID == uid) {
                        bossData.SociatyNameSimple = name;
                    }
                }
            }
            // One refresh event after all renames, rather than one per tile.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshMapFloatingInfo, TileDataType.none);
		}

		/// <summary>
		/// 地图数据层纪录击杀怪物的等级纪录，用于屏蔽地图重连后的已击杀怪物数据
		/// </summary>
		private Dictionary<MapMonsterType,int> KilledMonsterLvList = new Dictionary<MapMonsterType, int>();
		/// <summary>
		/// Highest resource level already collected, used by IsGotResLv.
		/// </summary>
		private int GotResLv;
		public void InitKilledMonsterLvList(ErlArray arr)
		{
			// Rebuilds the record from scratch; each element is a pair [type, level] given as
			// strings.
			KilledMonsterLvList.Clear();
			for (int i = 0; i < arr.Value.Length; i++) {
				ErlArray statArr = arr.Value [i] as ErlArray;
				MapMonsterType type = (MapMonsterType)StringUtils.Str2Int (statArr.Value [0].GetValueString());
				int lv = StringUtils.Str2Int (statArr.Value [1].GetValueString());
				// A duplicate monster type in arr throws an ArgumentException from Dictionary.Add.
				KilledMonsterLvList.Add (type, lv);
			}
		}

		public int GetKilledMaxLv(MapMonsterType monsterType)
		{
			// Types with no record count as level 1.
			if (!KilledMonsterLvList.ContainsKey (monsterType)) {
				return 1;
			}
			return KilledMonsterLvList [monsterType];
		}

		public void AddKilledMonsterLvToList(MapMonsterType type, int lv)
		{
			// Only raises the stored level: with 5 stored, adding 3 changes nothing and adding 7
			// stores 7. A level of 0 is never stored.
			if(!IsKilledMonsterLv(type,lv))
			KilledMonsterLvList [type] = lv;
		}

		public bool IsKilledMonsterLv(MapMonsterType type, int lv)
		{
			// Level 0 always counts as killed.
			if (lv == 0) {
				return true;
			}
			return KilledMonsterLvList.ContainsKey (type) && KilledMonsterLvList [type] >= lv;
		}

		public void InitGotResLv(int lv)
		{
			// Sets the level directly and can lower it; UpdateGotResLv only raises it.
			GotResLv = lv;
		}

		public void UpdateGotResLv(int lv)
		{
			// Keeps the maximum seen: 4 stored, then 2, leaves 4.
			GotResLv = Mathf.Max (GotResLv, lv);
		}

		public bool IsGotResLv(int lv)
		{
			// True for any level at or below the recorded one.
			return GotResLv >= lv;
		}

		/// <summary>
		/// Fight timestamps per packed map point; null until the first AddFightingPoint and again
		/// after Dispose.
		/// </summary>
		private Dictionary<int,List<int>> FightingPiont;

		public void AddFightingPoint(int point, int fightingtime)
		{
			if (FightingPiont == null) {
				FightingPiont = new Dictionary<int,List<int>> ();
			}
			if (!FightingPiont.ContainsKey (point)) {
				FightingPiont.Add (point, new List<int> ());
			}

			List<int> times = FightingPiont [point];

			// A timestamp already recorded for the point is ignored.
			if (times.IndexOf (fightingtime) != -1) {
				return;
			}
			times.Add (fightingtime);
			// Keeps at most 10 timestamps per point; the 11th insert drops the oldest.
			if (times.Count > 10) {
				times.RemoveAt (0);
			}
		}

		private bool IsPointFighting(int point, int fightingtime)
		{
			// With no records yet, no point is fighting.
			if (FightingPiont == null) {
				return false;
			}
			if (FightingPiont.ContainsKey (point)) {
				List<int> times = FightingPiont [point];
				int index = times.IndexOf (fightingtime);
				return index >= 0;
			}
			return false;
		}

		/// <summary>
		/// Rounded by GetPointFightingDelayTime, giving a delay of 2.
		/// </summary>
		public const float FightingEffectTime = 2.0f;
		public int GetPointFightingDelayTime(int point, int fightingtime)
		{
			// Returns 2 when this exact timestamp is recorded for the point, and 0 otherwise.
			if (IsPointFighting (point, fightingtime)) {
				return Mathf.RoundToInt (FightingEffectTime);
			}
			return 0;
		}

		public override void Dispose()
		{
			// The singleton itself stays alive: TileDataMap and FightingPiont become null and are
			// recreated on demand, while the killed-monster dictionary is only emptied.
			base.Dispose ();
			TileDataMap = null;
			KilledMonsterLvList.Clear ();
			FightingPiont = null;
		}
	}
}
