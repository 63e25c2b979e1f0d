/*
 * Extends the base isometric tile map view with input handling and night tinting. Initialization
 * attaches drag-move, drag-scale and click trigger components to a given GameObject and turns
 * their events into callbacks and global events. Coordinates reported to callbacks are logic
 * coordinates: the base indices minus 10. Tile and background colours are white by day and come
 * from DayAndNightModel at night. Initialization must run before MapMove or SetMoveToween, because
 * both use the drag component it creates.
 */
using UnityEngine;
using HonorFore.Asset;
using System.Collections.Generic;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.Core;
using HonorCore.Misc;
using HonorCore.Enent;
using HonorFore.App;

namespace GameLib
{
    public class MapTileView : TileMap2DView45R
    {
        private Vector2 scalePoint = new Vector2();
        private Vector3 movedPoint = new Vector3();
        /// <summary>
        /// Receives logic coordinates, indexU - 10 and indexV - 10; indices (25, 12) are reported
        /// as (15, 2).
        /// </summary>
        public CallBack<int, int> OnMoveCallBack;
        public CallBack<int, int> OnMoveEndCallBack;
        public CallBack OnInitOkCallBack;
        public CallBack<int, int, int> OnShowTileCallBack;
        public CallBack<int, int> OnHideTileCallBack;
        /// <summary>
        /// The third argument is always null when OnClickMapTile invokes it.
        /// </summary>
        public CallBack<int, int, CallBack> OnClickTileCallBack;
        /// <summary>
        /// 缩放倍数
        /// </summary>
        public CallBack<float> OnScaleCallBack;
        public CallBack OnDragCallBack;
        public CallBack OnMoveTweenEndCallBack;
        AorUIEventController tirgger;
        public AorUIPointEnterTrigger mPointEnterComponent;
        public AorUIDragMoveTrigger mDragMoveComponent;
        public void Initialization(GameObject go)
        {
            tirgger = GameUtils.AddComponent<AorUIEventController>(go);
            // Reports the final logic position to the callback first, then broadcasts
            // OnMapDragEnd.
            tirgger.mEndDragCall = new CallBack(() =>
            {
                if (OnMoveEndCallBack != null)
                {
                    OnMoveEndCallBack(indexU - 10, indexV - 10);
                }

                Main.Inst.GlobalEvent.DispatchEvent(eName.OnMapDragEnd);
            });

            //拖拽组件
            mDragMoveComponent = GameUtils.AddComponent<AorUIDragMoveTrigger>(go);
            mDragMoveComponent.Init(viewCamera, 50.0f, 1.0f, false, CameraZDistance,
                AorUIDragMoveTrigger.MoveType.DragPlane, AorUIDragMoveTrigger.MoveCoordType.World, Vector3.one,
                viewCameraPos);
            mDragMoveComponent.SetMoveTween(5.0f, 4, go.transform, () =>
            {
                if (OnMoveTweenEndCallBack != null)
                    OnMoveTweenEndCallBack();
            });
            // Fires on every drag step: the drag callback first, then the logic position, then the
            // OnMapPointChange broadcast.
            mDragMoveComponent.SetDragCall(() =>
            {
                if (OnDragCallBack != null)
                {
                    OnDragCallBack();
                }
                if (OnMoveCallBack != null)
                {
                    OnMoveCallBack(indexU - 10, indexV - 10);
                }
                Main.Inst.GlobalEvent.DispatchEvent(eName.OnMapPointChange);
            });
            //拖拽开始回调
            mDragMoveComponent.mBeginStartDragCall = () =>
            {
                Main.Inst.GlobalEvent.DispatchEvent(eName.OnMapDragStart);
            };
            // Each position the drag proposes goes through the base class's ModifBounds, and the
            // drag uses the value it returns.
            mDragMoveComponent.SetBound(vec =>
            {
                return ModifBounds(vec);
            });


            //缩放组件
            AorUIDragScaleTrigger mScaleTrigger = GameUtils.AddComponent<AorUIDragScaleTrigger>(go);
            // Scale stays between the camera's minimum and maximum orthographic sizes; both effect
            // cameras copy each size so overlays keep matching the map zoom.
            mScaleTrigger.Init(viewCamera, CameraMinOrghorgraphicSize, CameraMaxOrghorgraphicSize, 100.0f,
                AorUIDragScaleTrigger.AorUITriggerScaleType.Diagonal, scale =>
                {
                    effectCamera.orthographicSize = scale;
                    effectCamera2.orthographicSize = scale;
                    if (OnScaleCallBack != null)
                    {
                        OnScaleCallBack(MapZoom);
                    }
                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnMapScaleChange, MapZoom);
                });

            //点击组件
            mPointEnterComponent = GameUtils.AddComponent<AorUIPointEnterTrigger>(go);
            mPointEnterComponent.Add(OnClickMapTile);
            // Removed in OnDestroy; while registered, DisableEventSystem clears the pointers the
            // event controller tracks.
            AppMain.Instance.GlobalEvent.AddEvent(eName.DisableEventSystem, ClearPointersEvent);
        }

        void ClearPointersEvent(params object[] _Args)//用来清除地图上的点击
        {
            tirgger.ClearPoints();
        }

        protected override void OnInitComplete()
        {
            base.OnInitComplete();
            if (OnInitOkCallBack != null)
            {
                OnInitOkCallBack();
            }
        }


        /// <summary>
        /// 地图移动
        /// </summary>
        ///<param name="delta"> 像素坐标移动量</param>
        public void MapMove(Vector3 delta)
        {
            mDragMoveComponent.CameraMoveByPixel(delta);
        }

        /// <summary>
        /// 设置移动缓动开关
        /// </summary>
        public void SetMoveToween(bool _state)
        {
            mDragMoveComponent.SetMoveTweenState(_state);
        }

        public void SetCameraPosition(Vector2 diamond, bool IsWorldPos,bool invokeCall = false)
        {
            if (IsWorldPos)
            {
                // The world branch sets position and the local branch sets localPosition; both
                // keep the camera's current local z.
                viewCameraPos.position = new Vector3(diamond.x, diamond.y, viewCameraPos.localPosition.z);
            }
            else
            {
                viewCameraPos.localPosition = new Vector3(diamond.x, diamond.y, viewCameraPos.localPosition.z);
            }
            // Base data is recomputed and the map redrawn before the callbacks run, so indexU and
            // indexV already reflect the new position.
            UpdateBaseData();
            UpdateDraw();
            movedPoint = Vector3.zero;
            if (OnMoveCallBack != null)
            {
                OnMoveCallBack(indexU - 10, indexV - 10);
            }
            // With invokeCall, the move-end callback also fires, as it would after a drag.
            if (invokeCall)
            {
                if (OnMoveEndCallBack != null)
                    OnMoveEndCallBack(indexU - 10, indexV - 10);
            }
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnMapPointChange);
        }





        protected override void DrawTile(TileShowInfo _showInfo, int u, int v, int type)
        {
            base.DrawTile(_showInfo, u, v, type);


            //						思路： 1：判断是否为白天，绘制时判断是否为黑夜
            //				              2：判断当前块的类型，不同块绘制不同颜色

            //先根据样式类型分出需要置灰度的地块
            MapNightGrayLevel _type = MapUtils.TileDataTypeChangeGrayLevel(type);
            Color _color = Color.white;

            if (MapModel.Instance.IsNightMap)
            {
                _color = DayAndNightModel.Inst.GetNightCurrColorForMap(_type);
            }

            if (_showInfo.SpriteRenderTile != null)
            {
                _showInfo.SpriteRenderTile.color = _color;
            }

            if (_showInfo.QuadTextureRender != null)
            {
                // Renderer.material gives this renderer its own material instance, so the tint
                // affects only this tile.
                _showInfo.QuadTextureRender.material.SetColor("_TintColor", _color);
                
            }
            

            if (OnShowTileCallBack != null)
            {
                // Reports logic coordinates together with the raw tile type.
                OnShowTileCallBack(u - 10, v - 10, type);
            }
        }

        protected override void OnDespawnTile(int u, int v)
        {
            base.OnDespawnTile(u, v);
            if (OnHideTileCallBack != null)
            {
                OnHideTileCallBack(u - 10, v - 10);
            }
        }

        protected override void DrawBackground()
        {
            base.DrawBackground();

            Color _color = Color.white;



            if (MapModel.Instance.IsNightMap)
            {
                // The background uses the BackGround grey level, so day and night changes follow
                // the same rule as the tiles.
                _color = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.BackGround);
            }
            UpdateBackgroundColor(_color);
    
         

        }






        /// <summary>
        /// 根据index坐标定位
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        public void LocateToUV(int u, int v, bool isLogicUV = true)
        {
            if (isLogicUV)
            {
                // Logic coordinates are shifted back into index space: logic (5, 3) becomes index
                // (15, 13), and QuadToDiamond then receives (15, -13) because v is negated.
                u += 10;
                v += 10;
            }

            Vector2 diamond = dmCore.QuadToDiamond(new Vector2(u, -v));
            // Local space is used, and invokeCall is true, so the move-end callback fires as it
            // does after a drag.
            SetCameraPosition(diamond, false,true);
        }

        /// <summary>
        /// 点击地图Tile
        /// </summary>
        /// <param name="screenPos">屏幕坐标</param>
        public void OnClickMapTile(Vector2 screenPos)
        {
            // The returned index pair is passed on as is, with no 10 offset applied here.
            int[] uv = getLiveTileInScreenPos(screenPos);
            if (OnClickTileCallBack != null)
            {
                OnClickTileCallBack(uv[0], uv[1], null);
            }
        }

        public void UpdateAllLiveTileColorWithDayAndNight() {
            // Iterates a snapshot of the keys; each live tile's colour is recomputed from the data
            // at its u and v.
            List<int> liveTileList = new List<int>(_tileLivePool.Keys);

            for (int i = 0; i < liveTileList.Count; ++i) {
                TileDataInfo tileInfo = _tileLivePool[liveTileList[i]];

                Color _color = Color.white;
                MapNightGrayLevel _type = MapUtils.TileDataTypeChangeGrayLevel(GetDataForUV(tileInfo.u, tileInfo.v));
                if (MapModel.Instance.IsNightMap)
                {
                    _color = DayAndNightModel.Inst.GetNightCurrColorForMap(_type);
                }
                UpdateLiveTileColor(tileInfo.gameObject, _color);
            }

        }
        void UpdateLiveTileColor(GameObject _tileGo,Color _color) {
            // Both "tile#" and "tilebg#" children must exist, because Find returns null and the
            // chained .gameObject would throw.
            GameObject childTile = _tileGo.transform.Find("tile#").gameObject;
            SpriteRenderer spr = childTile.GetComponent<SpriteRenderer>();
            if (spr != null) {
                spr.color = _color;
            }
            childTile = _tileGo.transform.Find("tilebg#").gameObject;
            spr = childTile.GetComponent<SpriteRenderer>();
            if (spr != null)
            {
                spr.color = _color;
            }
        }




        public override void OnDestroy()
        {
            // The event subscription is removed before base teardown, matching the AddEvent in
            // Initialization.
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.DisableEventSystem, ClearPointersEvent);
            base.OnDestroy();

        }
    }
}
