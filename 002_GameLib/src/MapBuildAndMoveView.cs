/*
 * Lets the player drag a building icon over the tile map to pick a placement tile. The building's
 * footprint is drawn in green or red depending on whether that tile is allowed, and on confirm the
 * chosen tile is passed back through a callback. OnStart reads the window's start arguments,
 * places the icon and the footprint at the starting tile, builds the footprint cells and
 * subscribes to global events, which OnDestroy removes. Each drag step moves the icon in UI units,
 * clamps it to a screen margin and scrolls the map while the clamp is hit. RefreshView then maps
 * the icon back to a tile, snaps the footprint there and recolours it.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Enent;
using HonorCore.Misc;
using DG.Tweening;
using HonorFore.App;

namespace GameLib
{
	public class MapBuildAndMoveView : AorWindowBase 
	{
		/// <summary>
		/// Pointer movement since the drag began, in UI units (screen delta divided by stage
		/// scale); reset to zero in OnBeginDarg.
		/// </summary>
		private Vector2 offsetPos = Vector2.zero;
		
		private EventTrigger tirgger;
	
		/// <summary>
		/// Node the player drags freely; it holds the icon image, the buttons and the cost text.
		/// </summary>
		private RectTransform moveNode;

		/// <summary>
		/// Footprint node that snaps to the tile under moveNode; area cells are parented here.
		/// </summary>
		private RectTransform moveRectNode;

		private AorImage image;

		private MapTileView mapView;

		/// <summary>
		/// anchoredPosition of moveNode when the drag began; the drag target is originPos +
		/// offsetPos.
		/// </summary>
		private Vector2 originPos;

		/// <summary>
		/// Tile currently under the icon, updated by RefreshView and handed to the confirm
		/// callback.
		/// </summary>
		private int nowPosU;

		private int nowPosV;

		/// <summary>
		/// Verdict of the last UpdateRectColor; SureClick refuses to confirm while it is false.
		/// </summary>
		private bool CanBuild;

		private bool CanBuildForPoint;

		private bool CanBuildForWatchTower;

		private AorButton sureBtn;

		private AorButton cancelBtn;

		private Text costText;

		private AorUIManager uiManager;

		/// <summary>
		/// First child of moveRectNode; its size gives the cell half-width and half-height, and its
		/// colour shows the verdict.
		/// </summary>
		private AorImage tilePref;

		private MapBuildingConfig buildConfig;
		/// <summary>
		/// Set only when args[4] is a MapTileBuildingData; townData is set only when args[4] is a
		/// MapBuildingConfig.
		/// </summary>
		private MapTileBuildingData buildData;
		private MiniMapTownData townData;

		private List<AorImage> areaTileList;

		private float uiscale = 1f;

		/// <summary>
		/// Receives {u, v, buildConfig, townData, buildData, mapView} when placement is confirmed.
		/// </summary>
		private CallBack<object[]> sureClickCallBack;

		public override void OnAwake ()
		{
			base.OnAwake ();
			// Children are found by name, so renaming them in the prefab breaks this lookup.
			moveNode = transform.Find ("moveNode").GetComponent<RectTransform> ();
			image = moveNode.Find ("image").GetComponent<AorImage> ();
			moveRectNode = transform.Find ("rectNode").GetComponent<RectTransform> ();
			tilePref = moveRectNode.GetChild(0).GetComponent<AorImage>();
			
			// 给背景添加单击事件
			Transform bgOb = transform.Find("background");
			EventTrigger bgTirgger = bgOb.GetComponent<EventTrigger>();
			// Replacing the list drops any entries configured on the prefab before the handler is
			// added.
			bgTirgger.triggers = new List<EventTrigger.Entry>();
			GameUtils.AddUnityEvent (bgTirgger, EventTriggerType.PointerUp, OnPointerUpBack);
			
			tirgger = image.GetComponent<EventTrigger> ();
			tirgger.triggers = new List<EventTrigger.Entry> ();
			// Only the icon image reacts to drags; a tap released on the background closes the
			// window instead.
			GameUtils.AddUnityEvent (tirgger, EventTriggerType.BeginDrag, OnBeginDarg);
			GameUtils.AddUnityEvent (tirgger, EventTriggerType.Drag, OnDarg);
			GameUtils.AddUnityEvent (tirgger, EventTriggerType.EndDrag, OnEndDarg);
			sureBtn = moveNode.Find ("SureButton").GetComponent<AorButton> ();
			costText = moveNode.Find ("Cost").GetComponent<Text> ();
			uiManager = Main.Inst.GetManager<AorUIManager> ();
			areaTileList = new List<AorImage> ();
		}

		protected override void OnStart ()
		{
			base.OnStart ();
			transform.SetAsLastSibling ();
			// Expected layout: [0] map view, [1] confirm button text, [2] optional start tile, [3]
			// callback, [4] building data or config, [5] town data when [4] is a config.
			object[] args = ShowWindowManager.Instance.GetStartArgs (Def.eWindowType.MapBuildAndMoveView);
			mapView = args [0] as MapTileView;
			string sureBtnText = args [1] as string;
			TileMapData45R defaultPos = args [2] as TileMapData45R;
			// Without a start tile the icon begins at the map's current logical tile.
			if (defaultPos != null) {
				nowPosU = defaultPos.u;
				nowPosV = defaultPos.v;
			} else {
				nowPosU = mapView.logicIndexU;
				nowPosV = mapView.logicIndexV;
			}
			sureClickCallBack = args [3] as CallBack<object[]>;

			if (args [4] is MapTileBuildingData) {
				buildData = args [4] as MapTileBuildingData;
				this.buildConfig = this.buildData.Config;
			} else if (args [4] is MapBuildingConfig) {
				this.buildConfig = args [4] as MapBuildingConfig;
				this.townData = args[5] as MiniMapTownData;
			}
			
			sureBtn.transform.Find ("Text").GetComponent<Text> ().text = sureBtnText;
			sureBtn.onClick.AddListener (SureClick);
			
			SyncUIPosition (nowPosU, nowPosV, moveNode.GetComponent<RectTransform> ());
			// The footprint copies the icon's local position so both start on the same tile.
			moveRectNode.transform.localPosition = moveNode.transform.localPosition;
			UpdateRectColor (nowPosU, nowPosV);

			CanvasGroup canvasGroup = moveRectNode.GetComponent<CanvasGroup> ();
			// Footprint alpha pulses between 0.1 and 0.3, and the sequence restarts itself each
			// time it completes.
			Sequence seq = DOTween.Sequence ();
			seq.Append (canvasGroup.DOFade (0.1f, 0.6f)).Append (canvasGroup.DOFade (0.3f, 0.6f)).OnComplete (() => {
				seq.Restart(true);
			});

			uiscale = uiManager.GetHeightBaseMode ().x;
			Transform rectParent = transform.Find("moveRect");
			// Scale is uiscale / StageScale.x; with stage scale 2 and uiscale 1 the nodes get 0.5,
			// cancelling the stage scaling.
			moveRectNode.localScale = moveNode.localScale = rectParent.localScale = Vector3.one / uiManager.StageScale.x * uiscale;

			string tilePath =  SeasonModel.Instance.GetCurSeasonConfig().mapResPath;
			string[] arry = tilePath.Split('/');
			string mapPathName= arry[arry.Length-1];
			// A building being moved shows its own icon path; a new building uses the config's
			// sprite name.
			string realBuildIcon = buildData == null ? buildConfig.mapSpriteName : buildData.MapIconPath;
			StringBuilder imagePath = new StringBuilder(tilePath);
			imagePath.Append("tilesAtlas4/" ).Append (mapPathName).Append("tilesAtlas4_RGB");
			image.LoadImage (imagePath.ToString (), realBuildIcon, (AorImage _image) => {
				_image.SetNativeSize();
			}, tilePath + "tilesAtlas4_Mat");
			
			cancelBtn =  moveNode.Find ("CancelButton").GetComponent<AorButton> ();
			cancelBtn.onClick.AddListener (Close);
			
			// Must run after buildConfig is set, since the footprint size comes from the config.
			InitAreaTile ();

			RefreshIconGray();

			Main.Inst.GlobalEvent.AddEvent (eNameUI.RefrehMapBuildAndMove, RefreshView);
			Main.Inst.GlobalEvent.AddEvent (eName.OnDayAndNightChange, RefreshIconGray);
		}
		
		/// <summary>
		/// Takes params so it can also serve as a global event handler; by day the icon is untinted
		/// white.
		/// </summary>
		private void RefreshIconGray(params object[] args)
		{
			Color filterColor = Color.white;
			if(MapModel.Instance.IsNightMap)
			{
				filterColor = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.MapBuilding);
			}
			image.color = filterColor;
		}

		public void InitAreaTile()
		{
			// Temporary building at (0,0), level 1, idle, used only to get the footprint area;
			// cells are laid out around the origin so moving moveRectNode moves them all.
			MapTileBuildingData tmpBuidlData = new MapTileBuildingData ();
			tmpBuidlData.InfoSid = (int)buildConfig.id;
			tmpBuidlData.spriteId = (byte)buildConfig.SpriteId;
			tmpBuidlData.u = 0;
			tmpBuidlData.v = 0;
			tmpBuidlData.ServerLv = 1;
			tmpBuidlData.BuildingServceState = MapBuildingState.Idle;
			List<Vector2> _buildPosArea = MapUtils.GetMapInfoAreaVector2PosList (tmpBuidlData.u, tmpBuidlData.v, 
			                                                                    tmpBuidlData.CurAreaSize, 1, true);
			Dictionary<Vector2, MapBuildingTileAreaType> _buildAreaList = MapUtils.GetMapBuildingAreaTypeListForKeyWithVector2 (_buildPosArea, true, true);
			List<Vector2> keys = new List<Vector2> (_buildAreaList.Keys);
			for (int i = 0; i < keys.Count; i++) {
				Vector2 _pos = keys [i];
				// Edge cells get a Middle piece underneath plus their edge overlay; Middle cells
				// get just one piece.
				if (_buildAreaList [_pos] != MapBuildingTileAreaType.Middle) {
					CreateMapBuildingArea ((int)_pos.x, (int)_pos.y, MapBuildingTileAreaType.Middle);
				}
				CreateMapBuildingArea ((int)_pos.x, (int)_pos.y, _buildAreaList [_pos]);
			}
		}

		/// <summary>
		/// 创建地图建筑物区域
		/// </summary>
		public void CreateMapBuildingArea(int u, int v, MapBuildingTileAreaType areaType)
		{
			string _areaName = "Green_" + areaType.ToString ();
			// The sprite loads asynchronously, so size, pivot and position are applied inside the
			// callback.
			GameObject _areaOb = new GameObject (u + "+" + v);
			_areaOb.transform.SetParent ((moveRectNode).transform);
			_areaOb.layer = moveRectNode.gameObject.layer;
			AorImage _image = _areaOb.AddComponent<AorImage> ();
			MapEffectManage.Inst.GetBuildingAreaSprite(_areaName, (Sprite _s, Material _m) => {
				_image.sprite = _s;
				_image.material = _m;
				_image.Alpha = 1f;
				_image.SetNativeSize ();
				_image.rectTransform.pivot = GetImagePivotForType(areaType);
				_areaOb.transform.localScale = Vector3.one;
				// Isometric layout: x = (u+v)·w/2, y = (u−v)·h/2; with a 100×50 tile, (1,0) goes
				// to (50,25) and (0,1) to (50,−25).
				_areaOb.transform.localPosition = new Vector3 (u * (tilePref.rectTransform.sizeDelta.x / 2) + v * (tilePref.rectTransform.sizeDelta.x / 2),
				                                               -(v * (tilePref.rectTransform.sizeDelta.y / 2)) + u * (tilePref.rectTransform.sizeDelta.y / 2),
				                                               0);
			});
			CanvasGroup cg = _areaOb.AddComponent<CanvasGroup> ();
			cg.interactable = false;
			cg.blocksRaycasts = false;
			// Ignoring parent groups keeps the cells out of the footprint's pulsing fade and stops
			// them catching raycasts.
			cg.ignoreParentGroups = true;
		}

		/// <summary>
		/// The pivot pushes each edge sprite off the matching side of the cell centre; unlisted
		/// types fall back to (0,0).
		/// </summary>
		private Vector2 GetImagePivotForType(MapBuildingTileAreaType areaType)
		{
			Vector2 mdVecPiont = Vector2.zero;
			switch (areaType) {
			case MapBuildingTileAreaType.Piont:
				mdVecPiont = new Vector2(0.5f, 0.5f);
				break;
			case MapBuildingTileAreaType.Top:
				mdVecPiont = new Vector2(0.5f, 0.05f);
				break;
			case MapBuildingTileAreaType.RightTop:
				mdVecPiont = new Vector2(0.0f, 0.065f);
				break;
			case MapBuildingTileAreaType.Right:
				mdVecPiont = new Vector2(0.0f, 0.5f);
				break;
			case MapBuildingTileAreaType.RightDown:
				mdVecPiont = new Vector2(0.0f, 0.95f);
				break;
			case MapBuildingTileAreaType.Down:
				mdVecPiont = new Vector2(0.5f, 0.95f);
				break;
			case MapBuildingTileAreaType.LeftDown:
				mdVecPiont = new Vector2(1.0f, 0.95f);
				break;
			case MapBuildingTileAreaType.Left:
				mdVecPiont = new Vector2(1, 0.5f);
				break;
			case MapBuildingTileAreaType.LeftTop:
				mdVecPiont = new Vector2(1f, 0.065f);
				break;
			case MapBuildingTileAreaType.Middle:
				mdVecPiont = new Vector2(0.5f, 0.5f);
				break;
			}
			return mdVecPiont;
		}

		private void OnPointerUpBack(BaseEventData data)
		{
			Close();
		}
		
		private void OnBeginDarg(BaseEventData data)
		{
			PointerEventData eventData = data as PointerEventData;
			
			originPos = moveNode.anchoredPosition;
			offsetPos = Vector2.zero;
			
			SetNodePosition(eventData);
		}
		
		private void OnDarg(BaseEventData data)
		{
			PointerEventData eventData = data as PointerEventData;
			
			SetNodePosition(eventData);
		}
		
		private void OnEndDarg(BaseEventData data)
		{
			PointerEventData eventData = data as PointerEventData;
			
			SetNodePosition(eventData);
		}
		
		private void SetNodePosition(PointerEventData eve)
		{
			// Screen-pixel delta converted to UI units by the stage scale.
			float xDis = eve.delta.x / uiManager.StageScale.x;
			float yDis = eve.delta.y / uiManager.StageScale.y;
			
			offsetPos.x += xDis;
			offsetPos.y += yDis;
			
			// Allowed area in UI units: x from 254 to screen width/scale − 230, y from 170 to
			// screen height/scale − 210.
			float minWidth = 254f;
			float maxWidth = Screen.width / uiManager.StageScale.x - 230f;
			float minHeight = 170f;
			float maxHeight = Screen.height / uiManager.StageScale.y - 210f;
			
			Vector3 targetPos = originPos + offsetPos;
			// dirW and dirH record which edge the unclamped target went past (−1 low, 1 high, 0
			// inside).
			int dirW = 0, dirH = 0;
			if (targetPos.x < minWidth)
			{
				dirW = -1;
			}
			else if (targetPos.x > maxWidth)
			{
				dirW = 1;
			}
			
			if (targetPos.y < minHeight)
			{
				dirH = -1;
			}
			else if (targetPos.y > maxHeight)
			{
				dirH = 1;
			}
			
			targetPos.x = Mathf.Clamp(targetPos.x, minWidth, maxWidth);
			targetPos.y = Mathf.Clamp(targetPos.y, minHeight, maxHeight);
			
			moveNode.anchoredPosition = targetPos;
			
			if (dirW != 0 || dirH != 0)
			{
				// While the icon is held past an edge, each drag event scrolls the map one
				// stage-scale unit on that axis; past the right and top edges this gives (sx, sy).
				mapView.MapMove(new Vector3(dirW * uiManager.StageScale.x, dirH * uiManager.StageScale.y));
			}

			// Runs after any map scroll so the tile lookup sees the scrolled map.
			RefreshView ();
		}

		public void RefreshView(params object[] args)
		{
			// Also the handler for RefrehMapBuildAndMove; it projects the icon's world position to
			// screen space and lets the map pick the tile there.
			Vector3 position = uiManager.UICamera.WorldToScreenPoint(moveNode.transform.position);
			int[] index = mapView.getLiveTileInScreenPos(position, true);
			nowPosU = index[0];
			nowPosV = index[1];
			SyncUIPosition (nowPosU, nowPosV, moveRectNode);
			UpdateRectColor (nowPosU, nowPosV);
		}

		private void SyncUIPosition(int u, int v, RectTransform rect)
		{
			// Tile → map world position → map viewport → UI-camera screen point → divided by stage
			// scale to get an anchored position.
			Vector3 newPosition = mapView.getWorldPosByUVIndex (u, v, true);
			newPosition = mapView.viewCamera.WorldToViewportPoint (newPosition);
			newPosition = uiManager.UICamera.ViewportToScreenPoint (newPosition);
			newPosition = new Vector3 (newPosition.x / uiManager.StageScale.x, newPosition.y / uiManager.StageScale.y, 0);
			rect.anchoredPosition = newPosition;
		}

		private void UpdateRectColor(int u, int v)
		{
			//第一步建造位置判断
			CanBuildForPoint = true;
			// First check: the model's placement rule for this tile, with a flag for town
			// buildings.
			CanBuildForPoint =  MapBuildingModel.Instance.CanBuildMapBuilding(mapView, townData, u, v,buildConfig.MapInfoType == MapInfoType.TownBuilding);

			//第二步检查是否在联盟建筑物区域内
			CanBuildForWatchTower = true;
			List<MapTileData> areaList = MapBuildingModel.Instance.GetNowAreaTownBuildList();
			// Second check: the tile must not lie in the area of a building owned by another
			// sociaty; the loop stops at the first hit.
			for (int i = 0; i < areaList.Count;i++) 
			{
				MapTileBuildingData _buildingData = areaList[i] as MapTileBuildingData;
				if(_buildingData.SocUid != SociatySystemModel.Inst.GetMySociatyUid())
				{
					List<int> _areaPosList = _buildingData.GetCurrAreaPointList;
					CanBuildForWatchTower = !_areaPosList.Exists((_pos) => {
						return _pos == MapUtils.UVToInt(u,v);
					});
					if(!CanBuildForWatchTower)
					{
						break;
					}
				}
			}

			CanBuild = CanBuildForPoint && CanBuildForWatchTower;
			tilePref.color = CanBuild ? Color.green : Color.red;
		}

		private void Close()
		{
			ShowWindowManager.Instance.CloseUI (Def.eWindowType.MapBuildAndMoveView);
		}

		private void SureClick()
		{
			// The tip is shown whenever the area check failed, before the overall verdict returns
			// early.
			if(!CanBuildForWatchTower)
				PopViewManager.Instance.ShowFloatView(Lang.get("MapCityMoveViewTip_3"),0.5f);
			
			if(!CanBuild)
				return;
			if(sureClickCallBack != null)
				sureClickCallBack.Invoke(new object[]{nowPosU,nowPosV,buildConfig,townData,buildData,mapView});
			
			Close();
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			// Removes the two handlers added in OnStart.
			Main.Inst.GlobalEvent.RemoveEvent (eNameUI.RefrehMapBuildAndMove, RefreshView);
			Main.Inst.GlobalEvent.RemoveEvent (eName.OnDayAndNightChange, RefreshIconGray);
		}
	}
}
