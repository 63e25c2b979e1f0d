/*
 * Lets the player drag a marker over the world map to pick a tile, either to move their city or,
 * when the fifth start argument is true, to choose where to call the dark soul army. OnStart reads
 * the map view and starting tile u and v from the window's start arguments, then places the marker
 * and the pulsing tile highlight. It also registers three global events, which OnDestroy removes.
 * On each drag step the marker is clamped to a screen band and the map scrolls when the marker
 * presses an edge; RefreshView then finds the tile under the marker, snaps the highlight there and
 * has UpdateCommonColor set the placement flags and colour. SureClick acts on those flags, which
 * describe the last refreshed tile.
 */
using DG.Tweening;
using HonorCore.Enent;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HonorFore.App;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Misc;
using HonorFore.GUI.AorUI;
using HonorFore.Asset;
using System;
using HonorCore.Config;

namespace GameLib
{
    public class MapCityMoveView : AorWindowBase
    {
        private EventTrigger tirgger;
        private RectTransform moveNode;
        private RectTransform moveRectNode;
        private Image moveIamge;
        private Transform cityImage;
        private AorRawImage rawImage;
        private MapTileView mapView;
        private Vector2 originPos;
        private int nowPosU;
        private int nowPosV;
        /// <summary>
        /// Overall result for the confirm button, combining the flags below differently in city and
        /// dark soul modes.
        /// </summary>
        private bool CanMove;
        private bool CanMoveForMapTile;
        private bool CanMoveForTownArea;
        private bool IsInTownGuardSize;
        private bool IsNearTown;
        /// <summary>
        /// Nearest town found by UpdateCommonColor within four tiles, or null; SureClick reads its
        /// name and level for the lock message.
        /// </summary>
        private MiniMapTownData _nearestData;
        private AorButton sureBtn;
        private AorText sureText;
        private AorButton cancelBtn;
        private Text costText;
        private HonorFore.GUI.AorUI.AorUIManager uiManager;

        /// <summary>
        /// Scales markers with map zoom: an orthographic size of 3.7 gives 1 and 7.4 gives 0.5. It
        /// is only applied in OnStart.
        /// </summary>
        private float uiScale
        {
            get
            {
                //根据摄像机调整界面缩放比例
                return  (3.7f / mapView.viewCamera.orthographicSize);
            }
        }

        public override void OnAwake()
        {
            base.OnAwake();
            moveNode = transform.Find("moveNode").GetComponent<RectTransform>();
            cityImage =moveNode.Find("cityImage");
            rawImage = UIUtils.GetChild<AorRawImage>(moveNode,"rawImage");

            moveRectNode = transform.Find("rectNode").GetComponent<RectTransform>();
            moveIamge = moveRectNode.Find("back").GetComponent<Image>();

            tirgger =moveNode.GetComponent<EventTrigger>();
            // Replacing the entry list leaves only the three drag handlers added below on this
            // trigger.
            tirgger.triggers = new List<EventTrigger.Entry>();
            GameUtils.AddUnityEvent(tirgger, EventTriggerType.BeginDrag, OnBeginDarg);
            GameUtils.AddUnityEvent(tirgger, EventTriggerType.Drag, OnDarg);
            GameUtils.AddUnityEvent(tirgger, EventTriggerType.EndDrag, OnEndDarg);

            sureBtn = moveNode.Find("SureButton").GetComponent<AorButton>();
            sureBtn.onClick.AddListener(SureClick);
            sureText = sureBtn.transform.Find("Text").GetComponent<AorText>();
            costText = moveNode.Find("Cost").GetComponent<Text>();
            uiManager = Main.Inst.GetManager<AorUIManager>();

            text_info = moveNode.Find("text_info").GetComponent<AorText>();
        }
        private Vector2 offsetPos = Vector2.zero;
        private float uiscale = 1;
        protected override void OnStart()
        {
            base.OnStart();

            // Draws the window above its siblings.
            transform.SetAsLastSibling();
            object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapCityMoveWin);


            mapView = args[0] as MapTileView;
            nowPosU = (int)args[1];
            nowPosV = (int)args[2];

            moveIamge.transform.localScale = new Vector3(uiScale, uiScale, uiScale);
            cityImage.transform.localScale = new Vector3(uiScale, uiScale, uiScale);
            rawImage.transform.localScale = new Vector3(uiScale, uiScale, uiScale);

            // The mode flag is optional; with four or fewer arguments the window stays in city
            // move mode.
            isCallDarkSoul = args.Length > 4 && (bool)args[4];
            costText.gameObject.SetActive(!isCallDarkSoul);
            text_info.gameObject.SetActive(isCallDarkSoul);
            sureText.text = Lang.get(isCallDarkSoul  ? "ActivityTips_2" : "Map_Func_Name_8");

            SyncUIPosition(nowPosU, nowPosV,moveNode.GetComponent<RectTransform>());
            // The highlight starts where the marker was placed, before any drag.
            moveRectNode.transform.localPosition = moveNode.transform.localPosition;
            UpdateRectColor(nowPosU, nowPosV);

            var canvasGroup = moveRectNode.GetComponent<CanvasGroup>();
            var seq = DOTween.Sequence();
            var fadeIn = canvasGroup.DOFade(0.1f, 0.6f);
            var fadeOut = canvasGroup.DOFade(0.3f, 0.6f);

            // Alternates the highlight alpha between 0.1 and 0.3 every 0.6 seconds and restarts on
            // completion, giving an endless pulse.
            seq.Append(fadeIn).Append(fadeOut).OnComplete(()=> seq.Restart());

            uiscale = uiManager.GetHeightBaseMode().x;
          
            // On notch screens the stage does not fill the canvas, so amendX takes half the
            // horizontal gap and amendY 1.75% of the height. For example, a 2400 pixel canvas with
            // a 1920 stage at scale 1.1 gives amendX 144. On other screens both stay 0.
            if (uiManager.IsNotchScreen)
            {
                uiscale /= 0.965f;
                var Canvas = uiManager.transform.Find("AorUICanvas#").GetComponent<UnityEngine.Canvas>();
                Rect rect = Canvas.pixelRect;
                amendX = (rect.width - uiManager.Stage.sizeDelta.x * uiManager.StageScale.x) * 0.5f ;
                amendY = 0.0175f * rect.height;
            }


            byte cityId = TileMapData.GetIdForCityLv(BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion));
            if (!isCallDarkSoul)
            {
                string resId = TileMapData.GetDataSpriteName(cityId, 0);
                var resSkin = ResSkinModel.Inst.GetMineSkinData(ResSkinType.MapCity);
                cityImage.gameObject.SetActive(true);
                rawImage.gameObject.SetActive(false);

                ItemConfig config = BagManager.GetItemConfigByChildType(ItemChildType.adv_city_move);
                // The cost shows one relocation item when the player holds at least one, otherwise
                // the Res_Rmb resource icon with the global cost value.
                if (null != config && BagManager.Inst.CheckItemCountEnough(config.id, 1))
                {
                    costText.text = Lang.get("CityMoveCost") + BriefTextPicHandler.GetPicString(config) + 1;
                }
                else
                {
                    costText.text = Lang.get("CityMoveCost") + BriefTextPicHandler.GetPicString(ResType.Res_Rmb) + GameUtils.GetGlobalDef(GlobalDef.Advance_CityMoveCost);
                }
                BriefTextPicHandler.ShowLabel(costText);
            }
            else
            {
                //暗魂图片
                cityImage.gameObject.SetActive(false);
                rawImage.gameObject.SetActive(true);
                // The native size is set only after the texture arrives, inside the callback.
                rawImage.LoadImage("Texture/Monster/ganede_stand", (texture) =>
                {
                    texture.SetNativeSize();
                });
            }
            cancelBtn = moveNode.Find("CancelButton").GetComponent<AorButton>();
            cancelBtn.onClick.AddListener(Close);
            var backTrigger = transform.Find("background").GetComponent<EventTrigger>();
            backTrigger.triggers = new List<EventTrigger.Entry>();
            GameUtils.AddUnityEvent(backTrigger, EventTriggerType.PointerUp, OnPointerUpBack);
            // RefreshView is also driven by this event, so map changes re-evaluate the current
            // tile.
            Main.Inst.GlobalEvent.AddEvent(eNameUI.RefrehMapBuildAndMove, RefreshView);
            Main.Inst.GlobalEvent.AddEvent(eName.OnDayAndNightChange, RefreshCitySkin);
            Main.Inst.GlobalEvent.AddEvent(eName.DarkSoulAttack_StateChange, OnDarkSoulStateChanged);
        }

        private void OnDarkSoulStateChanged(params object[] args)
        {
            var _activity = ActivityModel.Inst.GetActivityByScriptName("active_darkSoulAttack") as ActivitySociatyData_DarkSoul;
            ActivityState state = _activity.State;
            // An explicit state in the event overrides the activity's stored state.
            if (args.Length > 0)
            {
                state= (ActivityState)args[0];
            }
            // Any state other than OnGoing marks the army as called, and nothing in this window
            // resets the flag, so SureClick then only shows the notice and closes.
            if (state!=ActivityState.OnGoing)
            {
                IsCalled_DarkSoul = true;
            }
        }

        private void RefreshCitySkin(object[] args)
        {
            var resSkin = ResSkinModel.Inst.GetMineSkinData(ResSkinType.MapCity);
            // Only a non-default skin replaces the city image; the default one is left as it is.
            if (false == resSkin.IsDefaultSkin)
            {
                CreateSkinCity(resSkin);
            }
        }

        private void OnPointerUpBack(BaseEventData data)
        {
            Close();
        }

        private void OnBeginDarg(BaseEventData data)
        {
            PointerEventData _data = data as PointerEventData;
            // Drag offsets are measured from the position at drag start, so the offset is reset
            // here.
            originPos = moveNode.anchoredPosition;

            offsetPos = Vector2.zero;
            SetNodePosition(_data);
        }

        private void OnDarg(BaseEventData data)
        {
            PointerEventData _data = data as PointerEventData;
            SetNodePosition(_data);
        }

        private void OnEndDarg(BaseEventData data)
        {
            PointerEventData _data = data as PointerEventData;
            SetNodePosition(_data);
            //拖拽完毕后，发送地图拖拽事件，并重新获取数据
            MapViewController.Instance?.UpdateMapDragData(Mathf.Clamp(nowPosU, 0, 1000), Mathf.Clamp(nowPosV, 0, 1000));
            MapViewController.Instance?.GetMapInfoTimer();
        }

        float amendX;
        float amendY;

        private void SetNodePosition(PointerEventData eve)
        {
            // Pointer deltas are divided by the stage scale to work in stage units, so 22 pixels
            // at scale 1.1 move the marker 20 units.
            float deltaX = eve.delta.x / uiManager.StageScale.x;
            float deltaY = eve.delta.y / uiManager.StageScale.y;
            offsetPos.x += deltaX;
            offsetPos.y += deltaY;

            // The marker is kept inside a band: x runs from 254 to the stage width minus 230, and
            // y from 40% to 80% of the stage height. On a 1920 by 1080 screen at scale 1 that is x
            // 254..1690 and y 432..864.
            float posXL = 254;
            float posXR = Screen.width / uiManager.StageScale.x - 230;
            float posYD = Screen.height / uiManager.StageScale.y  * 0.4f;
            float posYU = Screen.height / uiManager.StageScale.y * 0.8f;
            Vector3 worldPos = (Vector3)(originPos + offsetPos);
            float mapXOffSet = 0;
            float mapYOffSet = 0;
            // The edge checks use the unclamped position, and offsetPos itself is never clamped.
            // The map therefore keeps scrolling while the pointer is past an edge, and the marker
            // leaves the edge only after the pointer comes back by the full overshoot.
            if (worldPos.x < posXL)
            {
                mapXOffSet = -0.15f;
            }
            else if (worldPos.x > posXR)
            {
                mapXOffSet = 0.15f;
            }

            if (worldPos.y < posYD)
            {
                mapYOffSet = -0.15f;
            }
            else if (worldPos.y > posYU)
            {
                mapYOffSet = 0.15f;
            }

            worldPos.x = Mathf.Clamp(worldPos.x, posXL, posXR);
            worldPos.y = Mathf.Clamp(worldPos.y, posYD, posYU);
            moveNode.anchoredPosition = worldPos;

            if (mapXOffSet != 0.0f || mapYOffSet != 0.0f)
            {
                // Each drag event past an edge scrolls the map by 0.15 per axis, multiplied by the
                // stage scale.
                mapView.MapMove(new Vector3(mapXOffSet * uiManager.StageScale.x, mapYOffSet * uiManager.StageScale.y));
            }

            RefreshView();
        }

        private void RefreshView(params object[] args)
        {
            // The marker's screen point is converted to the tile under it, where info[0] is u and
            // info[1] is v.
            var worldPos = uiManager.UICamera.WorldToScreenPoint(moveNode.transform.position);
            int[] info = mapView.getLiveTileInScreenPos(worldPos);

            nowPosU = info[0];
            nowPosV = info[1];
            SyncUIPosition(nowPosU, nowPosV, moveRectNode);
            UpdateRectColor(nowPosU, nowPosV);
            return;
        }

        private void SyncUIPosition(int u, int v, RectTransform rect)
        {
            // The tile's world position goes through the map camera to screen pixels, the notch
            // margins are removed, and the result is divided by the stage scale. For example,
            // screen point (1100, 600) at scale 1.1 with no margins lands at (1000, 545.45).
            var tmpPos = mapView.getWorldPosByUVIndex(u, v);
            
            tmpPos = mapView.viewCamera.WorldToScreenPoint(tmpPos);
            float tmpValueX = tmpPos.x - amendX;
            float tmpValueY = tmpPos.y - amendY;

            tmpPos = new Vector3(tmpValueX / uiManager.StageScale.x, tmpValueY / uiManager.StageScale.y, 0);
            rect.anchoredPosition = tmpPos;
        }

        private void UpdateRectColor(int u, int v)
        {
            UpdateCommonColor(u, v);
        }

        private void UpdateCommonColor(int u, int v)
        {
            // The tile must be buildable in both the map view data and the model's tile data, and
            // it must lie inside the map area.
            bool _canMove = TileMapData.IsCanBuildCity(mapView.GetDataForUV(u, v)) && (!mapView.IsOutArea(u, v));
            if (_canMove)
            {
                var data = MapModel.Instance.FindTileMapData(u, v);
                _canMove = TileMapData.IsCanBuildCity(data.spriteId);
            }
            CanMoveForMapTile = _canMove;
            bool isNearTown;
            // Nearness to a town blocks the move only while that town is still level locked. If
            // its level config asks for player level 20 and the player is 15, it blocks; at level
            // 20 it does not.
            MapModel.Instance.HasNearTownData(u, v, 4, out _nearestData, out isNearTown);
            bool isLockLv = false;
            if (_nearestData != null)
            {
                MapTownLvConfig _nextConfig = ConfigManager.Instance.GetConfigFromDic<MapTownLvConfig>(_nearestData.Lv);
                isLockLv = _nextConfig.unlockCommonTownLimitLv > PlayerModel.Inst.Lv;
                if (!isLockLv)
                    isNearTown = false;
            }
            CanMoveForTownArea = !isNearTown;


            // Guard range and city limit checks apply only in city move mode; in dark soul mode
            // both are false.
            if (_nearestData != null)
                IsInTownGuardSize = !isCallDarkSoul&&MapModel.Instance.IsPointNearTownArea(u, v, MapTownModel.Instance.GeTileTownData((int)_nearestData.SID).TownGuardSize);
            else
                IsInTownGuardSize = false;

            IsNearTown = !isCallDarkSoul&&MapModel.Instance.IsPointNearTownArea(u, v, MapModel.Instance.MapCityLimitSize, null, false);

            // City mode needs a buildable tile, no guard range and no locked town nearby, while
            // dark soul mode needs only a buildable tile.
            CanMove=(!isCallDarkSoul&&CanMoveForMapTile && (!IsInTownGuardSize) && CanMoveForTownArea)||(isCallDarkSoul&& CanMoveForMapTile);

            Color _tcolor = ColorTools.Color_NewGreen;
            // The highlight is red for a blocked tile, a locked town or guard range, yellow when
            // the tile is merely within a town's city limit range, and green otherwise.
            if (!_canMove || !CanMoveForTownArea || IsInTownGuardSize)
            {
                _tcolor = ColorTools.Color_NewRed;
            }
            else if(IsNearTown)
            {
                _tcolor = Color.yellow;
            }
            else
            {
                _tcolor = ColorTools.Color_NewGreen;
            }
            moveIamge.color = _tcolor;
        }

        GameObject citySkinGo;
        private void CreateSkinCity(ResSkinData _skinData)
        {
            // Loads the seasonal sprite first, then creates the skin prefab from the first config
            // path and puts the sprite on its effect plane.
            MapEffectManage.Inst.GetCitySkinSeasonSprite(_skinData.Config, (CallBack<Sprite>)((Sprite _sprite) =>
            {
                string path = _skinData.Config.path[0];
                ResourceTool.CreatObj(path, (CallBack<GameObject>)((res) =>
                {
                    // A failed load leaves the current skin in place.
                    if (null == res)
                    {
                        return;
                    }
                    // The window may be destroyed before the load finishes, in which case the new
                    // object is discarded.
                    if (this == null || this.gameObject == null)
                    {
                        GameObject.Destroy(res);
                        return;
                    }
                    // Only one skin object is kept; the previous one is destroyed before the new
                    // one is attached.
                    if (citySkinGo != null)
                        GameObject.Destroy(citySkinGo.gameObject);
                    citySkinGo = res;
                    res.name = _skinData.Sid.ToString();
                    res.transform.SetParent(cityImage.transform, false);
                    res.transform.localScale = Vector3.one;
                    res.transform.SetLayer(cityImage.gameObject.layer);
                    res.gameObject.transform.GetChild(0).localPosition = Vector3.zero;
                    Color _nColor = Color.white;
                    // At night the sprite gets the player city tint from the day and night model
                    // instead of white.
                    if (MapModel.Instance.IsNightMap)
                    {
                        _nColor = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.PlayerCity);
                    }
                    var _nSpriteRender = res.transform.Find("effect/plane_3a").GetComponent<SpriteRenderer>();
                    _nSpriteRender.sprite = _sprite;
                    _nSpriteRender.color = _nColor;
                    var _nScale = res.AddComponent<UIParticleScale_Map>();
                    // Toggling the object off and on re-runs OnDisable and OnEnable on its
                    // components, including the scale component just added.
                    res.SetActive(false);
                    res.SetActive(true);
                }), ELoadType.Default, true);
            }));
        }

        void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapCityMoveWin);
        }

        /// <summary>
        /// 确定按钮
        /// </summary>
        void SureClick()
        {
            // City mode checks run in order: locked town, bad tile, guard range, then near town,
            // each stopping at the first that applies.
            if (!isCallDarkSoul)
            {
                if (!CanMoveForTownArea)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("MapCityMoveViewTip",_nearestData.config.name,_nearestData.Lv, ConfigManager.Instance.GetConfigFromDic<MapTownLvConfig>(_nearestData.Lv).unlockCommonTownLimitLv), 0.5f);
                    return;
                }
                if (!CanMoveForMapTile)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("MapCityMoveViewTip_4"), 0.5f);
                    return;
                }
                if (IsInTownGuardSize)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("MapCityMoveViewTip_2"), 0.5f);
                    return;
                }
                // A tile near a town still allows the move after confirmation; the message differs
                // when the player is under protection.
                if (IsNearTown)
                {
                    if (PlayerModel.Inst.CheckIsProtectedState())
                    {
                        PopViewManager.Instance.ShowPopView(Lang.get("Tips_MapMove_LimitByProtect",MapModel.Instance.MapCityLimitSize), "", "", "", (arg) =>
                        {
                            MapViewController.MoveCity(nowPosU, nowPosV);
                            Close();
                        });
                        return;
                    }
                    else
                    {
                        PopViewManager.Instance.ShowPopView(Lang.get("Tips_MapMove_NearTown", MapModel.Instance.MapCityLimitSize), "","", "", (arg) =>
                        {
                            MapViewController.MoveCity(nowPosU, nowPosV);
                            Close();
                        });
                        return;
                    }
                }
            }


            // In city mode every blocking case has already returned, so reaching here with CanMove
            // true moves the city. In dark soul mode a false CanMove does nothing.
            if (CanMove)
            {
                if (isCallDarkSoul)
                {
                    //暗魂召唤
                    var _activity = ActivityModel.Inst.GetActivityByScriptName("active_darkSoulAttack") as ActivitySociatyData_DarkSoul;
                    if (_activity.ActivityShortInfo.State == ActivityState.Ended)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("ActivityTips_4"), 0.5f);
                        Close();
                        return;
                    }
                    // Members whose position value is above Vice_President7 may not call the army.
                    if (SociatySystemModel.Inst.MySelf.Position > SociatyPositionType.Vice_President7)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("ActivityTips_5"), 0.5f);
                        Close();
                        return;
                    }
                    if (IsCalled_DarkSoul)
                    {
                        PopViewManager.Instance.ShowConfirmView(Lang.get( "ActivityTips_8"), null,null,(obj) =>
                          {
                              Close();
                          });
                        return;
                    }
                    // Close is passed as the callback, so the window is closed through
                    // CallDarkSoulArmy rather than here.
                    SociatySystemModel.Inst.CallDarkSoulArmy(nowPosU, nowPosV, Close);
                    return;
                }
                MapViewController.MoveCity(nowPosU, nowPosV);
                Close();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the same three handlers registered in OnStart.
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefrehMapBuildAndMove, RefreshView);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnDayAndNightChange, RefreshCitySkin);
            Main.Inst.GlobalEvent.RemoveEvent(eName.DarkSoulAttack_StateChange, OnDarkSoulStateChanged);
        }

        private bool isCallDarkSoul=false;
        private AorText text_info;
        /// <summary>
        /// Set once the activity leaves OnGoing; see OnDarkSoulStateChanged.
        /// </summary>
        private bool IsCalled_DarkSoul=false;
    }
}
