/*
 * Draws one march route on the world map together with the troop models that walk it. InitLine
 * binds the march data, rotates the viewer transform from start to end, loads the arrow sprite by
 * army attribute and subscribes to map scale changes; InitTroop creates or reuses one
 * MarchTroopItem per MarchList entry. Each frame, update scrolls the arrow along the line, clips
 * the line to the visible map corners and resizes it, and moves and rescales enabled troops. Cache
 * hides everything for reuse and unsubscribes, while Dispose destroys the views and the loader.
 */
using UnityEngine;
using HonorFore.Loader;
using HonorFore.Asset;
using HonorCore.Enent;
using System;
using System.Collections.Generic;
using HonorCore.Misc;

namespace GameLib
{
    /// <summary>
    /// 军队行走
    /// </summary>
    public class MarchItem
    {
        private MapTileView mapView;
        private AorLoader loader;
        private float Delta;     // 线的宽度，用于循环播放计算

        /// <summary>
        /// Reciprocal of the captain's BaseSpeed, set in InitLine, so Speed is RunSpeed relative to
        /// BaseSpeed.
        /// </summary>
        private float SpeedPercent;
        public MapMarchData _MapArmyData { get; private set; }

        /// <summary>
        /// 行军速度
        /// </summary>
        public float Speed
        {
            get
            {
                if (_MapArmyData == null)
                {
                    return 0f;
                }
                // Example: RunSpeed 6 with BaseSpeed 4 gives 6 × 0.25 = 1.5; update clamps this to
                // 0–16 before using it.
                return _MapArmyData.mCaptainData.RunSpeed * SpeedPercent;
            }
        }

        /// <summary>
        /// 起点
        /// </summary>
        public Vector2 StartPoint
        {
            get
            {
                if (_MapArmyData != null)
                {
                    // The start tile index is turned into a world position and then adjusted by
                    // GetMapInfoTypeSize. In the two go-back states the end position type is
                    // applied here and the start type in EndPoint, while endPosInfo is passed in
                    // every branch.
                    Vector2 point = mapView.getWorldPosByUVIndex((int)_MapArmyData.mCaptainData.startPos.x, (int)_MapArmyData.mCaptainData.startPos.y, true);
                    if (_MapArmyData.mCaptainData.State == FormationState.March_GoBack || _MapArmyData.mCaptainData.State == FormationState.LookBrid_GoBack)
                    {
                        MapUtils.GetMapInfoTypeSize(_MapArmyData.mCaptainData.endPosype, ref point, mapView, _MapArmyData.mCaptainData.endPosInfo);
                    }
                    else
                    {
                        MapUtils.GetMapInfoTypeSize(_MapArmyData.mCaptainData.startPosType, ref point, mapView,_MapArmyData.mCaptainData.endPosInfo);
                    }
                    return point;
                }
                // Without bound data, both StartPoint and EndPoint return the origin.
                return Vector2.zero;
            }
        }

        /// <summary>
        /// 终点
        /// </summary>
        public Vector2 EndPoint
        {
            get
            {
                if (_MapArmyData != null)
                {
                    Vector2 point = mapView.getWorldPosByUVIndex((int)_MapArmyData.mCaptainData.endPos.x, (int)_MapArmyData.mCaptainData.endPos.y, true);
                    if (_MapArmyData.mCaptainData.State == FormationState.March_GoBack || _MapArmyData.mCaptainData.State == FormationState.LookBrid_GoBack)
                    {
                        MapUtils.GetMapInfoTypeSize(_MapArmyData.mCaptainData.startPosType, ref point, mapView, _MapArmyData.mCaptainData.endPosInfo);
                    }
                    else
                    {
                        MapUtils.GetMapInfoTypeSize(_MapArmyData.mCaptainData.endPosype, ref point, mapView, _MapArmyData.mCaptainData.endPosInfo);
                    }
                    return point;
                }
                return Vector2.zero;
            }
        }

        /// <summary>
        /// LineType and MarchType read through _MapArmyData without a null check, so they are valid
        /// only after InitLine or InitTroop has set it.
        /// </summary>
        private ArmyAtrr LineType
        {
            get
            {
                return _MapArmyData.mCaptainData.ArmyAttribute;
            }
        }

        private ArmyType MarchType
        {
            get
            {
                return _MapArmyData.mCaptainData.armyType;
            }
        }

        /// <summary>
        /// Line root; InitLine expects it to have a child named arrow carrying a SpriteRenderer.
        /// </summary>
        private Transform _viewer;
        /// <summary>
        /// 镜像对象
        /// </summary>
        public Transform Viewer
        {
            get { return _viewer; }
        }
        private Transform _arrow;

        private SpriteRenderer mArrowSpriteRender;  // 当前箭头的SpriteRenderer
        private MapLineData mLineData;
        private Transform mTroopItem;
        private Camera m_worldCamera;
        private Transform mUIRoot;

        private float m_angle;          // 与水平线的夹角
        private float m_gridian;        // 角度计算后的弧度


        /// <summary>
        /// 角度
        /// </summary>
        public float Angle
        {
            get { return m_angle; }
        }

        /// <summary>
        /// Scale is the latest zoom from the scale event and m_lastScale is the one before it;
        /// while they differ, update rescales every enabled troop each frame.
        /// </summary>
        private float m_lastScale = 1f;
        public float Scale = 1f;

        /// <summary>
        /// Troop views addressed by the index passed to InitTroop; Cache keeps them for reuse and
        /// only Dispose destroys them.
        /// </summary>
        List<MarchTroopItem> _marchTroop = new List<MarchTroopItem>();
        /// <summary>
        /// Two-slot scratch buffer that _CullingViewer clears and refills on each call.
        /// </summary>
        private Vector2[] interPoints = new Vector2[2];

        /// <summary>
        /// 线段
        /// </summary>
        /// <param name="viewer"></param>
        public MarchItem(Transform viewer, Transform _uiRoot, Camera worldCamera, MapTileView mapView,Transform _troopRoot)
        {
            // Both scale fields start at the current zoom, so troops are not rescaled until a
            // scale event reports a different value.
            loader = new AorLoader();
            _viewer = viewer;
            mTroopItem = _troopRoot;
            mUIRoot = _uiRoot;
            m_worldCamera = worldCamera;
            this.mapView = mapView;
            m_lastScale = mapView.MapZoom;
            Scale = m_lastScale;
        }
        public void PlayAttackAnimation(int _index,MapLineData _lineData)
        {
            // Indices at or beyond the list length are ignored, which also covers troops whose
            // model has not finished loading.
            if (_index >= _marchTroop.Count)
                return;
            _marchTroop[_index].PlayerAttackAnimation(_lineData);
        }

        public void SwitchAttackState(int _index, MapLineData _lineData)
        {
            if (_index >= _marchTroop.Count)
                return;
            _marchTroop[_index].SwitchAttackState(_lineData);
        }

        public void SetAlpha(int _index, MapLineData _lineData)
        {
            if (_index >= _marchTroop.Count)
                return;
            _marchTroop[_index].SetAlpha(0f,100);
        }

        public void PlayMoveToAnimation(int _index, MapLineData _linedata)
        {
            if (_index >= _marchTroop.Count)
                return;
            _marchTroop[_index].SwitchDirection(_linedata);
        }
        /// <summary>
        /// 初始化线段
        /// </summary>
        /// <param name="mapArmyData"></param>
        public void InitLine(MapMarchData mapArmyData, MapLineData direction)
        {
            // Data and direction are stored first because _InitViewerRotation and _UpdateViewer
            // read them through StartPoint and EndPoint.
            this._MapArmyData = mapArmyData;
            this.mLineData = direction;
            // 速度相对值
            SpeedPercent = 1f / _MapArmyData.mCaptainData.BaseSpeed;
            _viewer.gameObject.SetActive(true);

            _InitViewerRotation();

            // The arrow must be found before _UpdateViewer runs, because that method writes the
            // arrow's SpriteRenderer size.
            _arrow = _viewer.Find("arrow");
            mArrowSpriteRender = _arrow.GetComponent<SpriteRenderer>();
            mArrowSpriteRender.sortingOrder = 10001;
            _arrow.localPosition = Vector3.zero;
            _UpdateViewer();

            // The sprite arrives in a callback, possibly after this method returns. Until then
            // Delta keeps its previous value, 0 on first use, and update holds the arrow at x = 0.
            loader.AorLoadSprite("Atlas/MapMarch/RGB/MapMarch_RGB", null, _GetSpriteName(LineType), (sprite, ma) =>
            {
                mArrowSpriteRender.sprite = sprite;
                // Converts pixels to world units: a 128-pixel-wide sprite at 100 pixels per unit
                // gives a width, and so a scroll period Delta, of 1.28.
                float width = sprite.rect.width / mapView.DefaultSpritePixelsPerUnit;
                mArrowSpriteRender.size = new Vector2(width, sprite.rect.height / mapView.DefaultSpritePixelsPerUnit);
                this.Delta = width;
            });

            // Paired with RemoveEvent in Cache and Dispose.
            Main.Inst.GlobalEvent.AddEvent(eName.OnMapScaleChange, _OnMapScaleChange);
        }

        public void InitTroop(MapMarchData mapArmyData, MapLineTroopData troopData,int index,bool _state, TwoDimensionLine _line,bool _isShowGo,TwoDimensionLine _endLine)
        {
            this._MapArmyData = mapArmyData;
            // index picks both the MarchList entry and the _marchTroop slot that InitMatchTroop
            // reuses.
            MapArmyData _data = mapArmyData.MarchList[index];
            InitMatchTroop(_data,index, troopData,_state,_line, _isShowGo, _endLine);
        }

        public void SetTroopState(MapMarchData mapArmyData,int index,bool _state)
        {
            if (index < _marchTroop.Count)
            {
                MarchTroopItem item = _marchTroop[index];
                item.SetActive(_state);
            }
        }

        void InitMatchTroop(MapArmyData _data,int index,MapLineTroopData troopData,bool _state,TwoDimensionLine _line, bool _isShowGo, TwoDimensionLine _endLine)
        {
            // A view already exists at this index, for example after Cache, so it is
            // re-initialised with the new data and handlers instead of loading the model again.
            if(index < _marchTroop.Count)
            {
                MarchTroopItem item = _marchTroop[index];
                item.Init(_data, this.mLineData, m_worldCamera,
                    (p) =>
                    {
                    // A click on a city, town or boss tile goes to the tile when the stored
                    // first-click preference is City; every other click selects the army.
                    if (IsClickCity(p) && PlayerPrefsManager.Instance.GetFirstClick() == EFirstHorseClick.City)
                        mapView.OnClickMapTile(p.pressPosition);
                    else
                        MapEffectManage.Inst.OnClickArmy(_data);
                    }, troopData, mTroopItem,this, _line, _isShowGo,_endLine);
                item.UpdateFormationState(MapLinePlayerState.Move);
                item.SetActive(_state);
                return;
            }
            // No view exists yet, so the model is loaded asynchronously and the item is appended
            // only in the callback. It therefore takes the next list slot in load-completion
            // order, and a null result adds nothing.
            ResourceTool.CreatObj(_data.ModelPath, (res) =>
            {
                if (null == res)
                    return;
                res.transform.SetParent(mUIRoot, false);
                res.transform.localScale = Vector3.one;
                var item = GameUtils.AddComponent<MarchTroopItem>(res);
                item.Init(_data, this.mLineData, m_worldCamera, (p) =>
                {
                    if (IsClickCity(p) && PlayerPrefsManager.Instance.GetFirstClick() == EFirstHorseClick.City)
                        mapView.OnClickMapTile(p.pressPosition);
                    else
                        MapEffectManage.Inst.OnClickArmy(_data);
                }, troopData, mTroopItem, this, _line, _isShowGo, _endLine);
                item.UpdateFormationState(MapLinePlayerState.Move);
                item.SetActive(_state);
                _marchTroop.Add(item);
            });
        }

        public MarchTroopItem GetMapLinePlayerState(MapArmyData _armyData)
        {
            // List.Find returns the first troop whose data Equals the argument, or null when none
            // matches.
            var armyRes =_marchTroop.Find((v) => { return v._MapArmyData.Equals(_armyData); });
            return armyRes;
        }
        private bool IsClickCity(UnityEngine.EventSystems.PointerEventData p)
        {
            // Maps the press position to a tile and reports whether that tile's sprite id is a
            // player city, town or boss.
            int[] pos = mapView.getLiveTileInScreenPos(p.pressPosition, true);
            int _index = MapUtils.UVToInt(pos[0], pos[1]);
            TileMapData45R tileData = MapModel.Instance.FindTileMapData(pos[0], pos[1]);
            return TileMapData.IsPlayerCity(tileData.spriteId) || TileMapData.IsMapTown(tileData.spriteId)
                || TileMapData.IsMapBoss(tileData.spriteId);
        }

        /// <summary>
        /// 初始化旋转角度 
        /// </summary>
        private void _InitViewerRotation()
        {
            // 小三角求边 start
            double y = EndPoint.y - StartPoint.y;
            double x = EndPoint.x - StartPoint.x;
            double z = Math.Sqrt(y * y + x * x);

            // A zero-length line would divide by z, so the angle is set to 0 instead.
            if (0 == z)
            {
                m_angle = 0;
                _viewer.localRotation = Quaternion.Euler(new Vector3(0f, 0f, Angle));
                return;
            }

            // Acos yields 0–180°, and the y sign below extends it to a full turn. Example: x = -1,
            // y = -1 gives z ≈ 1.414 and acos(-0.707) = 135°, which y < 0 turns into 225°.
            m_gridian = Mathf.Acos((float)(x / z));
            float angle = m_gridian * Mathf.Rad2Deg;

            if (y < 0)
            {
                angle = 360f - angle;
            }

            m_angle = angle;
            _viewer.localRotation = Quaternion.Euler(new Vector3(0f, 0f, Angle));
        }

        private void _OnMapScaleChange(params object[] args)
        {
            // The old value is kept so update can tell that a change happened; args[0] must be a
            // boxed float or the cast throws.
            m_lastScale = Scale;
            Scale = (float)args[0];
        }

        private void _UpdateViewer()
        {
            Vector3 sPoint = StartPoint;
            Vector3 ePoint = EndPoint;
            CullingLine(ref sPoint, ref ePoint);
           
            // The line is drawn from the clipped start, but its rotation still comes from
            // _InitViewerRotation and not from the clipped points.
            _viewer.position = sPoint;

            float dis = Vector3.Distance(sPoint, ePoint);
            // Length is capped at 25; shorter lengths are floored to a multiple of 0.2. Example:
            // 3.57 → (int)35.7 = 35 → 35 / 2 = 17 → 17 × 0.2 = 3.4.
            if (dis > 25)
            {
                dis = 25;
                // 限制最大长度
            }
            else
            {
                int round = ((int)(dis * 10)) / 2;
                dis = round * 0.2f;
            }
            mArrowSpriteRender.size = new Vector2(dis, mArrowSpriteRender.size.y);
        }

        /// <summary>
        /// 裁剪线段
        /// </summary>
        void CullingLine(ref Vector3 startPoint,ref Vector3 endPoint)
        {
            // Clips the segment to the quad of mapView.CurrentCorners using MathUtils. With the
            // start inside, the end moves to the first point LineMeetQuad returns; with only the
            // end inside, the start moves instead. With both ends outside, two crossings become
            // the new ends, ordered by distance from the original start, and no crossing collapses
            // both ends to the origin.
            Vector3[] vect = mapView.CurrentCorners;
            // Corners are read in the order left-top, right-top, left-down, right-down.
            Vector2 LTP = new Vector3(vect[0].x, vect[0].y);
            Vector2 RDP = new Vector3(vect[2].x, vect[2].y);
            Vector2 RTP = new Vector3(vect[1].x, vect[1].y);
            Vector2 LDP = new Vector3(vect[3].x, vect[3].y);

            List<Vector3> meetPoints = null;
            if (MathUtils.IsQuadInter(LTP, RDP, RTP, LDP, startPoint))
            {
                meetPoints = MathUtils.LineMeetQuad(LTP, RDP, RTP, LDP, startPoint, endPoint);
                if (meetPoints.Count > 0)
                {
                    endPoint = meetPoints[0];
                }
                
            }
           else if (MathUtils.IsQuadInter(LTP, RDP, RTP, LDP, endPoint))
           {
                meetPoints = MathUtils.LineMeetQuad(LTP, RDP, RTP, LDP, startPoint, endPoint);
                if (meetPoints.Count > 0)
                {
                    startPoint = meetPoints[0];
                }
            }
            else
            {
                meetPoints = MathUtils.LineMeetQuad(LTP, RDP, RTP, LDP, startPoint, endPoint);
                // With both ends outside, exactly one crossing leaves the segment as it was.
                if (meetPoints.Count >= 2)
                {
                    float dis1 = Vector3.Distance(startPoint, meetPoints[0]);
                    float dis2 = Vector3.Distance(startPoint, meetPoints[1]);
                    if (dis1 > dis2)
                    {
                        startPoint = meetPoints[1];
                        endPoint = meetPoints[0];
                    }
                    else
                    {
                        startPoint = meetPoints[0];
                        endPoint = meetPoints[1];
                    }
                }
                else if(meetPoints.Count == 0)
                {
                    startPoint = Vector3.zero;
                    endPoint = Vector3.zero;
                }
               
            }
        }

        // 裁剪线
        void _CullingViewer(ref Vector3 startPoint, ref Vector3 endPoint)
        {
            // Variant of CullingLine built on edge-pair tests. It counts endpoints outside the
            // quad and collects intersections into interPoints, testing the LTP–RTP pair first and
            // then the first of the three remaining pairs that meets the segment.
            Vector3[] vect = mapView.CurrentCorners;
            Vector2 LTP = new Vector3(vect[0].x, vect[0].y);
            Vector2 RDP = new Vector3(vect[2].x, vect[2].y);
            Vector2 RTP = new Vector3(vect[1].x, vect[1].y);
            Vector2 LDP = new Vector3(vect[3].x, vect[3].y);
            bool _isStartOut = false;
            bool _isEndOut = false;
            int _outCount = 0;
           
                if (!MathUtils.IsQuadInter(LTP, RDP, RTP, LDP, startPoint))
                {
                    _isStartOut = true;
                    _outCount++;
                }
                if (!MathUtils.IsQuadInter(LTP, RDP, RTP, LDP, endPoint))
                {
                    _isEndOut = true;
                    _outCount++;
                }

                // With both ends inside (_outCount 0), nothing changes.
                if (_outCount > 0)
                {
                interPoints[0] = Vector2.zero;
                interPoints[1] = Vector2.zero;
                int inter = -1;

                if (MathUtils.IsMeet(startPoint, endPoint, LTP, RTP))
                {
                    interPoints[++inter] = MathUtils.MeetInter(startPoint, endPoint, LTP, RTP);
                }
                if (inter < _outCount)
                {
                    if (MathUtils.IsMeet(startPoint, endPoint, RDP, LDP))
                    {
                                            interPoints[++inter] = MathUtils.MeetInter(startPoint, endPoint, RDP, LDP);
                                        }
                                        else if (MathUtils.IsMeet(startPoint, endPoint, LTP, RDP))
                                        {
                        interPoints[++inter] = MathUtils.MeetInter(startPoint, endPoint, LTP, RDP);
                    }
                    else if (MathUtils.IsMeet(startPoint, endPoint, RTP, LDP))
                    {
                        interPoints[++inter] = MathUtils.MeetInter(startPoint, endPoint, RTP, LDP);
                    }
                }

                // No intersection was found, so both points are left as they were.
                if (inter == -1)
                    return;

                // When one end is outside, it takes the first intersection. When both are outside,
                // the intersection nearer the start becomes the start and the other becomes the
                // end.
                if (_isStartOut && !_isEndOut)
                {
                    startPoint = interPoints[0];
                }
                else if (!_isStartOut && _isEndOut)
                {
                    endPoint = interPoints[0];
                }
                else if(_isStartOut && _isEndOut)
                {
                    float dis1 = Vector3.Distance(startPoint, interPoints[0]);
                    float dis2 = Vector3.Distance(startPoint, interPoints[1]);
                    if (dis1 < dis2)
                    {
                        startPoint = interPoints[0];
                        endPoint = interPoints[1];
                    }
                    else
                    {
                        startPoint = interPoints[1];
                        endPoint = interPoints[0];
                    }
                }
            }
        }

        public void UpdateMapArmyData(MapMarchData _data, MapLineData direction)
        {
            if (this == null)
                return;

            // Rebinds the data, pushes the captain data and fresh click handlers to every existing
            // troop, then recomputes rotation and length from the new endpoints.
            this._MapArmyData = _data;
            this.mLineData = direction;

            for (int i = 0; i < _marchTroop.Count; i++)
            {
                MarchTroopItem item = _marchTroop[i];
                item.UpdateMapArmyData(_data.mCaptainData, direction,
                    (p) =>{
                        if (IsClickCity(p) && PlayerPrefsManager.Instance.GetFirstClick() == EFirstHorseClick.City)
                            mapView.OnClickMapTile(p.pressPosition);
                        else
                            MapEffectManage.Inst.OnClickArmy(_data.mCaptainData);
                    });
            }
            _InitViewerRotation();
            _UpdateViewer();
        }
        /// <summary>
        /// 根据箭头类型获取对应的精灵名字
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private string _GetSpriteName(ArmyAtrr type)
        {
            // Maps the army attribute to the arrow sprite name in the MapMarch atlas.
            if (type == ArmyAtrr.Mine)
            {
                return "Line_Green";
            }
            else if (type == ArmyAtrr.Fri)
            {
                return "Line_Blue";
            }
            else if (type == ArmyAtrr.Ememy)
            {
                return "Line_Red";
            }
            // Any other attribute yields an empty name.
            return string.Empty;
        }
        /// <summary>
        /// 更新
        /// </summary>
        public void update()
        {
            // _viewer is a UnityEngine object, so this check also returns once it has been
            // destroyed.
            if (null == _viewer)
            {
                return;
            }

            // Wraps the arrow back to 0 after it has moved one sprite width, so the pattern
            // scrolls in a loop.
            if (_arrow.transform.localPosition.x >= Delta)
            {
                _arrow.transform.localPosition = Vector3.zero;
            }//箭头向前位置不能大于线的实际长度
            float x = _arrow.transform.localPosition.x;

            float _speed = Speed;
            _speed = Mathf.Clamp(_speed, 0f, 16f);
            // Each second the arrow moves speed sprite widths; for example, a 0.02 s frame at
            // speed 1.5 with Delta 1.28 advances it 0.0384.
            x += Time.deltaTime * _speed * Delta;
            // A NaN result, such as one from a NaN speed that Clamp passes through, restarts the
            // arrow at 0.
            x = float.IsNaN(x) ? 0f : x;

            _arrow.transform.localPosition = new Vector3(x, _arrow.transform.localPosition.y, 0f);
            _UpdateViewer();

            for (int i = 0; i < _marchTroop.Count; i++)
            {
                MarchTroopItem item = _marchTroop[i];
                // Only enabled troops are moved; Cache clears isEnable.
                if (item.isEnable)
                {
                    item.UpdatePos();
                    if (m_lastScale != Scale)
                        item.transform.localScale = Main.Inst.GetManager<HonorFore.GUI.AorUI.AorUIManager>().GetHeightBaseMode() * Scale;
                }
            }

        }

        /// <summary>
        /// Hides the line and troops, stops their sounds, drops the data and unsubscribes, but
        /// keeps the objects so InitLine and InitTroop can reuse them.
        /// </summary>
        public void Cache()
        {
            if (_viewer)
            {
                _viewer.gameObject.SetActive(false);
            }
            for (int i = 0; i < _marchTroop.Count; i++)
            {
                MarchTroopItem item = _marchTroop[i];
                item.isEnable = false;
                item.SetActive(false);
                item.StopMusic();
            }
            _MapArmyData = null;
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnMapScaleChange, _OnMapScaleChange);
        }

        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            // Destroys each troop after releasing its sound, then clears the list, destroys the
            // line object, disposes the loader and unsubscribes from scale changes.
            for (int i = 0; i < _marchTroop.Count; i++)
            {
                MarchTroopItem item = _marchTroop[i];
                GameObject.Destroy(_viewer.gameObject);
                item.ReleaseMusic();
                GameObject.Destroy(item.gameObject);
            }
            _marchTroop.Clear();
            if (_viewer)
            {
                GameObject.Destroy(_viewer.gameObject);
            }
            _MapArmyData = null;
            this.loader.Dispose();
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnMapScaleChange, _OnMapScaleChange);
        }
    }
}
