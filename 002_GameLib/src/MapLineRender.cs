/*
 * Draws one march on the tile map as a group of troop objects that walk from a start box to an end
 * box and then play an arrival or attack phase. Init loads the march prefab. SetData turns the
 * march record into world start and end points, box points, reference lines and millisecond
 * timers. InitFormationPos, UpdateArmy, InitPos, GetArmySpeed and SetArmy then build the
 * formation, place it, pick a speed and fast-forward it by the time already spent. A coroutine
 * started in Start calls Update_test each frame to move troops, switch them to MoveTo or Attack as
 * their lines are reached, and report changes through global events. UpMapMarchData repeats the
 * build for new data, or queues itself while a single troop attacks; when time runs out the queued
 * update runs or the line destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using DG.Tweening;
using HonorCore.Time;
using HonorFore.Asset;
using HonorFore;
using HonorCore.Misc;
using HonorFore.GUI.AorUI.Components;
using HonorCore.Config;

namespace GameLib
{
    public class MapLineRender : MonoBehaviour
    {
        /// <summary>
        /// Current march record, replaced by SetData and read throughout; Update_test does nothing
        /// while it is null.
        /// </summary>
        private MapMarchData data;

        public MapMarchData Data
        {
            get
            {
                return data;
            }
            private set
            {
                data = value;
            }
        }

        /// <summary>
        /// Captain record from the previous SetData; it is compared with incoming data for
        /// IsDiffentLine and for UpMapMarchData's rebuild test, which dereferences it without a
        /// null check, so Init must have run first.
        /// </summary>
        private MapArmyData lastCaptainData;

        /// <summary>
        /// One entry per troop, index-aligned with data.MarchList; CreateArmyItem appends to it and
        /// only OnDestroy clears it, so it can keep more entries than armyCount after the count
        /// drops.
        /// </summary>
        public List<MapLineTroopData> armyList = new List<MapLineTroopData>();

        /// <summary>
        /// Starts true and is only ever set to false, by SetData for a record that needs no line;
        /// after that UpMapMarchData ignores every update.
        /// </summary>
        private bool isShowLine=true;

        /// <summary>
        /// Start slots for formations of one to nine troops: entry k is the (column, row) in
        /// mStartPos where troop k begins, with row 2 the centre of five rows. Four troops, for
        /// example, use columns 0 and 1 with rows 1 and 3, a two-by-two block.
        /// </summary>
        private static Vector2[] one = new Vector2[] { new Vector2(0, 2) };
        private static Vector2[] two = new Vector2[] { new Vector2(0, 2), new Vector2(1, 2) };
        private static Vector2[] three = new Vector2[] { new Vector2(0, 2), new Vector2(1, 2), new Vector2(2, 2) };
        private static Vector2[] four = new Vector2[] { new Vector2(0, 1), new Vector2(0, 3), new Vector2(1, 1), new Vector2(1, 3) };
        private static Vector2[] five = new Vector2[] { new Vector2(0, 2), new Vector2(1, 1), new Vector2(1, 3), new Vector2(2, 1), new Vector2(2, 3) };
        private static Vector2[] six = new Vector2[] { new Vector2(0, 1), new Vector2(0, 3), new Vector2(1, 1), new Vector2(1, 3), new Vector2(2, 1), new Vector2(2, 3) };
        private static Vector2[] seven = new Vector2[] { new Vector2(0, 2), new Vector2(1, 1), new Vector2(1, 3), new Vector2(2, 1), new Vector2(2, 3), new Vector2(3, 1), new Vector2(3, 3) };
        private static Vector2[] eight = new Vector2[] { new Vector2(0, 1), new Vector2(0, 3), new Vector2(1, 1), new Vector2(1, 3), new Vector2(2, 1), new Vector2(2, 3), new Vector2(3, 1), new Vector2(3, 3) };
        private static Vector2[] nine = new Vector2[] { new Vector2(0, 2), new Vector2(1, 1), new Vector2(1, 3), new Vector2(2, 1), new Vector2(2, 3), new Vector2(3, 1), new Vector2(3, 3), new Vector2(4, 1), new Vector2(4, 3) };

        /// <summary>
        /// Grid of empty transforms under mTroopRoot indexed [column][row], built once by
        /// InitFormationPos with 10 columns and 5 rows; each troop object is parented to one slot.
        /// </summary>
        private Transform[][] mStartPos;

        /// <summary>
        /// 当前军团部队数量
        /// </summary>
        private int armyCount;

        #region UI相关
        /// <summary>
        /// The prefab's "formation" child; parent of the start slots, moved to beginPos by InitPos.
        /// </summary>
        private Transform mTroopRoot;

        /// <summary>
        /// The prefab's "endPos" child; its children are the per-troop end points, and
        /// GetAnimDirection moves it onto endBoxPos.
        /// </summary>
        private Transform mTroopEndPos;

        /// <summary>
        /// The prefab's "box" child; GetAnimDirection finds its children by sprite id to build
        /// start and end outlines.
        /// </summary>
        private Transform mTroopBoxTran;

        private FloatingItemHandler floatingCollider;
        #endregion

        #region 数据相关
        /// <summary>
        /// Gathers the start slots and the end transforms so SetFormationRotate can turn them
        /// together toward the march direction.
        /// </summary>
        private MatrixRotate mPosRotate = new MatrixRotate();

        /// <summary>
        /// End transforms in child order of mTroopEndPos, filled in Init; CreateArmyItem picks each
        /// troop's end point and check point from it by index.
        /// </summary>
        private List<Transform> mEndPosTranList = new List<Transform>();

        //军团真实起始点
        private TwoDimensionLine mStartLine = new TwoDimensionLine();

        //部队起始点
        private TwoDimensionLine mTroopStartLine = new TwoDimensionLine();

        //军团真实终点
        private TwoDimensionLine mEndLine = new TwoDimensionLine();

        /// <summary>
        /// Supplies tile-to-world conversion, tile size, camera moves and world-to-tile lookups;
        /// Init sets it before SetData uses it.
        /// </summary>
        private MapTileView mapView;

        /// <summary>
        /// Multiplies per-frame movement once a one-off move reaches mEndLine, and divides
        /// mTroopLength for the overshoot GetArmySpeed adds past endPos.
        /// </summary>
        private float chargeSpeed = 2;

        /// <summary>
        /// 行军攻击距离
        /// </summary>
        private float checkAttackDistance = 1.5f;


        /// <summary>
        /// 战斗攻击距离
        /// </summary>
        private float fightAttackDistance = 1f;

        /// <summary>
        /// 显示攻击持续时间
        /// </summary>
        private float showAttackTime = 4;

        /// <summary>
        /// 军团距离终点多少距离行为开始透明
        /// </summary>
        private float checkAlphaDistance = 1;

        /// <summary>
        /// Tile footprints returned by MapUtils.GetMapInfoTypeSize for the start and end objects;
        /// they scale the rectangle GetAnimDirection uses when no outline sprite exists.
        /// </summary>
        private int startTileSize;

        private int endTileSize;

        private FormationState mArmyState;

        /// <summary>
        /// 兵团中终点的数量
        /// </summary>
        private int mEndPosCount;

        /// <summary>
        /// Integer half of the end-point count, e.g. 5 end points give 2; CreateArmyItem uses it to
        /// choose between two check points.
        /// </summary>
        private int mEndPosCountHalf
        {
            get
            {
                return mEndPosCount / 2;
            }
        }

        #region 初始化数据
        /// <summary>
        /// 场景起点
        /// </summary>
        private Vector2 beginPos;

        /// <summary>
        /// 场景e终点
        /// </summary>
        private Vector2 endPos;


        /// <summary>
        /// Straight world distance from beginPos to endPos; isShowGo compares it with mTroopLength.
        /// </summary>
        public float LineDistance
        {
            get
            {
                return Vector3.Distance(beginPos, endPos);
            }
        }

        /// <summary>
        /// 兵与兵之间的距离
        /// </summary>
        private const float verticalSpace = 2.0f;
        /// <summary>
        /// Row spacing; InitFormationPos writes the same 0.57 as a literal.
        /// </summary>
        private const float horizontalSpace = 0.57f;
        /// <summary>
        /// Used by InitFormationPos as column spacing: column i sits at local x = -2i.
        /// </summary>
        private const int horizontalNum = 2;
        /// <summary>
        /// Minimum line length for the one-off move (isShowGo), and the base of the extra distance
        /// past endPos that GetArmySpeed aims at.
        /// </summary>
        private const float mTroopLength = 1.3f;

        #endregion

        #endregion

        /// <summary>
        /// Update_test, GetArmySpeed and SetFormationRotate compare this with default(MarchType)
        /// and with Common to pick arrival behaviour.
        /// </summary>
        public MarchType m_MarchType { get { return Data.m_MarchType; } }

        /// <summary>
        /// 移动资源
        /// </summary>
        private Texture _MainTexture;

        /// <summary>
        /// Optional per-troop predicate; while it returns true for a troop, Update_test keeps the
        /// map camera on that troop.
        /// </summary>
        public Func<MapArmyData, bool> isOpenFunc;

        /// <summary>
        /// Unit vector from beginPos to endPos, the same value as mDirection.
        /// </summary>
        public Vector2 mMarchDirection
        {
            get
            {
                return (endPos - beginPos).normalized;
            }
        }

        /// <summary>
        /// Puts the line object at the world origin, where Init attaches the loaded prefab at local
        /// zero.
        /// </summary>
        private void Awake()
        {
            transform.position = Vector3.zero;
        }

        // Use this for initialization
        private void Start()
        {
            // Drives Update_test once per frame through iEUpdate rather than Unity's Update
            // message.
            StartCoroutine(iEUpdate());
        }

        /// <summary>
        /// 是否有中间攻击阶段。 不带顿的。
        /// </summary>
        private bool isOnceAttack
        {
            // True when the march fights at its target and IsJieJi is off; SetData then takes
            // showAttackTime off both timers and GetArmySpeed aims at the end box point.
            get
            {
                return Data.mCaptainData.TargetPosFight && !Data.mCaptainData.IsJieJi;
            }
        }

        /// <summary>
        /// 是否有中间攻击阶段。 不带顿的。
        /// </summary>
        private bool isOnceMove
        {
            // True when the march does not fight at the target, IsJieJi is off and the line is
            // longer than mTroopLength; such troops aim 0.65 units past endPos and speed up by
            // chargeSpeed after mEndLine.
            get
            {
                return !Data.mCaptainData.TargetPosFight && !Data.mCaptainData.IsJieJi && this.isShowGo;
            }
        }

        public bool isShowGo
        {
            get
            {
                // Also passed to troop item listeners with CreateTroopItem.
                return LineDistance > mTroopLength;
            }
        }


        #region 初始化部队位置
        /// <summary>
        /// Builds the slot grid once; the flag makes repeat calls from UpMapMarchData return at
        /// once. Example: column i = 1 and offset j = 1 give local position (-2, -0.57, 0), stored
        /// at mStartPos[1][3].
        /// </summary>
        private void InitFormationPos()
        {
            if (isInitFormationPos)
            {
                return;
            }
            int maxList = 10;

            mStartPos = new Transform[maxList][];
            for (int i = 0; i < maxList; i++)
            {
                mStartPos[i] = new Transform[5];

                Transform[] mChildList = mStartPos[i];
                for (int j = -2; j <= 2; j++)
                {
                    GameObject childObj = new GameObject(i.ToString() + j.ToString());
                    childObj.transform.SetParent(mTroopRoot);
                    //因为Y轴需要向上一行，所以TROOPSC默认为（0,2）
                    childObj.transform.localPosition = new Vector3(-i * horizontalNum, -j * 0.57f, 0);

                    // Offset j in -2..2 is stored at j + 2, so the slot tables use rows 0 to 4
                    // with row 2 on the centre line.
                    mChildList[j + 2] = childObj.transform;

                    //添加旋转组件
                    mPosRotate.AddRotateObj(childObj.transform);
                }
            }
            isInitFormationPos = true;
        }
        #endregion
        #region 更新部队位置
        bool isInitFormationPos = false;

        /// <summary>
        /// 军团数据更新
        /// 只检查了驻扎时间。其实还有数量检查  只有几种情况需要更新。
        /// </summary>
        public void UpMapMarchData(MapMarchData _data, bool isJudge = true)
        {
            // While a single-troop march is showing its attack, the update is stored in
            // mUpdateCall and replayed with isJudge false when Update_test reaches the end of the
            // line, so the attack is not cut short; a later deferral replaces an earlier one.
            if (isJudge && GetInShowAttack() && armyCount == 1)
            {
                mUpdateCall = delegate
                {
                    UpMapMarchData(_data, false);
                };
                return;
            }
            // A line hidden by SetData stays hidden.
            if (!isShowLine)
            {
                return;
            }

            // Rebuilds only when timing info, troop count or speed item count changed; other
            // changes leave the running animation alone.
            if (!lastCaptainData.IsEqualMapTimeInfo(_data.mCaptainData) || armyCount != _data.MarchList.Count || lastCaptainData.UseSpeedItemCount != _data.mCaptainData.UseSpeedItemCount)
            {
                SetData(_data);
                // SetData runs first so listeners receive the new directionData.
                Main.Inst.GlobalEvent.DispatchEvent(MapLineEventType.UpdateMapArmyData, _data, directionData);
                // Repeats Init's build order. With an unchanged route GetArmySpeed measures from
                // the first troop's current position over the remaining walk time and SetArmy
                // leaves positions alone, so troops carry on from where they are; with a changed
                // route they restart at their slots and are fast-forwarded.
                if (leftTime > 0 && isShowLine)
                {
                    InitFormationPos();

                    UpdateArmy();

                    InitPos();

                    mSpeed = GetArmySpeed(!IsDiffentLine);

                    SetArmy(IsDiffentLine);
                }
            }
        }
        #endregion


        /// <summary>
        /// Inits the line.
        /// </summary>
        public void Init(MapTileView _mapView, MapMarchData _data, Func<MapArmyData, bool> _isOpenFunc = null)
        {
            // Stored before SetData, which converts tile positions through it.
            mapView = _mapView;

            isOpenFunc = _isOpenFunc;

            // Loads the march prefab and caches its formation, endPos and box children and the end
            // transforms; InitFormationPos, GetAnimDirection, CreateArmyItem and GetArmySpeed read
            // these, and a null load leaves them unset.
            ResourceTool.CreatObj("Role/Role2D/army_March/armyMarch/army_March_prefab", (obj) =>
            {
                if (obj == null)
                    return;

                Transform tr = obj.transform;
                mTroopRoot = tr.Find("formation");
                mTroopEndPos = tr.Find("endPos");
                mTroopBoxTran = tr.Find("box");
                mEndPosCount = mTroopEndPos.transform.childCount;
                for (int i = 0; i < mEndPosCount; i++)
                {
                    Transform trans = mTroopEndPos.GetChild(i);
                    mEndPosTranList.Add(trans);
                }

                // worldPositionStays false keeps the prefab's local layout relative to this
                // object.
                tr.SetParent(this.transform, false);
                tr.localPosition = Vector3.zero;
            });

            SetData(_data);

            // Builds the animation only when SetData left time on the clock and kept the line
            // visible; otherwise the march is unregistered and the object destroyed at once.
            if (leftTime > 0 && isShowLine)
            {
                InitFormationPos();

                Main.Inst.GlobalEvent.DispatchEvent(MapLineEventType.CreateLine, _data, mapView.viewCamera, directionData, mapView);

                UpdateArmy();


                InitPos();

                // First build: speed is taken from the route start over the whole walk time, then
                // SetArmy moves troops forward by the time already elapsed.
                mSpeed = GetArmySpeed(false);

                SetArmy(true);
            }
            else
            {
                DestroyLine();
            }
        }

        /// <summary>
        /// Return legs swap which record fields describe the source: SetData and GetAnimDirection
        /// take the start's size and sprite from endPosype and the end's from startPosType.
        /// </summary>
        private bool isGoback
        {
            get
            {
                return data.mCaptainData.State == FormationState.March_GoBack | data.mCaptainData.State == FormationState.LookBrid_GoBack;
            }
        }

        /// <summary>
        /// The direction data.
        /// </summary>
        private MapLineData directionData;

        /// <summary>
        /// True on the first SetData or when state, start tile or end tile differ from the previous
        /// record; it decides whether troops are reset to their slots and fast-forwarded.
        /// </summary>
        private bool IsDiffentLine;

        /// <summary>
        /// Turns a record into what the animation needs, in an order later steps rely on: tile
        /// centres to world points, size adjustment of those points, outline points and lines from
        /// GetAnimDirection, then the timers. Records with no end time, a stationary state, equal
        /// start and end or zero duration set isShowLine false and leftTime 0 and return before any
        /// position is computed.
        /// </summary>
        private void SetData(MapMarchData _data)
        {
            if (lastCaptainData != null)
            {
                IsDiffentLine = lastCaptainData.State != _data.mCaptainData.State || lastCaptainData.startPos != _data.mCaptainData.startPos || lastCaptainData.endPos != _data.mCaptainData.endPos;
            }
            else
            {
                IsDiffentLine = true;
            }

            data = _data;
            // Stored before the early return, so even a hidden record becomes the baseline for the
            // next comparison.
            lastCaptainData = data.mCaptainData;

            //这种情况不需要显示行军线
            if (_data.mCaptainData.endTime == -1 ||
                _data.mCaptainData.State == FormationState.Collect ||
                _data.mCaptainData.State == FormationState.HelpDefense ||
                _data.mCaptainData.State == FormationState.Patrol ||
                _data.mCaptainData.State == FormationState.Mapcity_Defense ||
                _data.mCaptainData.startPos == _data.mCaptainData.endPos ||
                _data.mCaptainData.endTime == _data.mCaptainData.startTime)
            {
                this.isShowLine = false;

                leftTime = 0;

                return;
            }
            // Lets Update_test redo its first-frame setup after each visible update.
            IsStart = false;
            mArmyState=_data.mCaptainData.State;

            armyCount = _data.MarchList.Count;

            beginPos = mapView.getWorldPosByUVIndex((int)_data.mCaptainData.startPos.x, (int)_data.mCaptainData.startPos.y, true);

            endPos = mapView.getWorldPosByUVIndex((int)_data.mCaptainData.endPos.x, (int)_data.mCaptainData.endPos.y, true);

            // GetMapInfoTypeSize may adjust the point through ref and returns a tile footprint;
            // endPosInfo is passed for both ends.
            if (this.isGoback)
            {
                endTileSize = MapUtils.GetMapInfoTypeSize(_data.mCaptainData.startPosType, ref endPos, mapView,_data.mCaptainData.endPosInfo);
                startTileSize = MapUtils.GetMapInfoTypeSize(_data.mCaptainData.endPosype, ref beginPos, mapView,_data.mCaptainData.endPosInfo);
            }
            else
            {
                startTileSize = MapUtils.GetMapInfoTypeSize(_data.mCaptainData.startPosType, ref beginPos, mapView,_data.mCaptainData.endPosInfo);
                endTileSize = MapUtils.GetMapInfoTypeSize(_data.mCaptainData.endPosype, ref endPos, mapView,_data.mCaptainData.endPosInfo);
            }

            // Needs the adjusted points, and sets startBoxPos and endBoxPos.
            GetAnimDirection();
            // A return leg walks from the start outline point instead of the centre;
            // directionData, mStartLine and the box points were already computed from the centre.
            if (this.isGoback)
            {
                beginPos = this.startBoxPos;
            }

            // Passed to troop item listeners with CreateTroopItem, built from mStartLine and the
            // possibly moved beginPos.
            mTroopStartLine.PointToLineInit(mStartLine, beginPos);


            // Timers are milliseconds. Example: endTime 20 s ahead, two troops (show time 2 s),
            // NeedTime 30 s: leftTime 20000, origitLeftTime 18000, originSpeedTime 28000; with
            // isOnceAttack both lose another 4000, giving 14000 and 24000, then are clamped into
            // 0..leftTime and 0..NeedTime*1000.
            if (_data.mCaptainData.endTime == _data.mCaptainData.startTime)
                leftTime = 0;
            else
                leftTime = (_data.mCaptainData.endTime - TimeKit.GetSecondTime()) * 1000;

            origitLeftTime = (_data.mCaptainData.endTime - TimeKit.GetSecondTime() - GetShowTime()) * 1000;
            originSpeedTime = (_data.mCaptainData.NeedTime - GetShowTime()) * 1000;
            if (this.isOnceAttack)
            {
                long m_ShowAttackTime = (long)(this.showAttackTime * 1000);
                this.origitLeftTime -= m_ShowAttackTime;
                this.originSpeedTime -= m_ShowAttackTime;

                this.origitLeftTime = (long)Mathf.Clamp(this.origitLeftTime, 0, this.leftTime);
                this.originSpeedTime = (long)Mathf.Clamp(this.originSpeedTime, 0, _data.mCaptainData.NeedTime * 1000);
            }

        }


        /// <summary>
        /// 获取这条线跳过的时间==动画时间。会跳过攻击动画。
        /// </summary>
        /// <returns></returns>
        public int GetShowTime()
        {
            // Seconds cut from the timers for the arrival animation: 2 for any troop count other
            // than one; for one troop the switch sets 0, which the speed-item division leaves at
            // 0.
            if (armyCount != 1)
            {
                return 2;
            }

            int m_ShowTime = 3;

            switch (armyCount)
            {
                case 1:
                    m_ShowTime = 0;
                    break;
                case 2:
                case 4:
                    m_ShowTime *= 2;
                    break;
                case 3:
                case 5:
                case 6:
                    m_ShowTime *= 3;
                    break;
                case 7:
                case 8:
                    m_ShowTime *= 4;
                    break;
                default:
                    m_ShowTime *= armyCount / 3;
                    break;
            }

            if (Data.mCaptainData.UseSpeedItemCount != 0)
            {
                m_ShowTime /= Data.mCaptainData.UseSpeedItemCount;
            }

            return m_ShowTime;
        }

        /// <summary>
        /// 获取行军线行进的方向 
        /// </summary>
        private Vector2 mDirection
        {
            get
            {
                return (endPos - beginPos).normalized;
            }
        }
        /// <summary>
        /// Rotates all registered slots and end transforms by 360 minus directionData.Angle about
        /// Z, then builds each troop's reference lines from its check point. Troops beyond the
        /// end-point count get endPosLine at the check point, alphaLine 1 unit back and chargeLine
        /// 1.5 units back along the march direction. Troops owning an end point get only
        /// endPosLine, moved back 1.5 units when the march type is default(MarchType).
        /// </summary>
        private void SetFormationRotate()
        {
            //需要注意的是  起始队伍 不需要旋转 因为他们是固定的

            //终点队伍需要从新设置   采用指定方向 指定距离

            //给军团框架本体旋转添加数据
            mPosRotate.SetMapRotate(new Vector3(0, 0, 360 - directionData.Angle));

            for (int i = 0; i < armyList.Count; i++)
            {
                MapLineTroopData lineTroopData = armyList[i];

                if (i >= mEndPosCount)
                {
                    //为终点初始化直线
                    Vector2 posVector2 = new Vector2(lineTroopData.checkDistancePos.position.x, lineTroopData.checkDistancePos.position.y);
                    lineTroopData.endPosLine.PointToLineInit(mStartLine, posVector2);


                    posVector2 -= mDirection * checkAlphaDistance;
                    lineTroopData.alphaLine = new TwoDimensionLine();
                    lineTroopData.alphaLine.PointToLineInit(mStartLine, posVector2);


                    Vector2 posVector2_1 = new Vector2(lineTroopData.checkDistancePos.position.x, lineTroopData.checkDistancePos.position.y);
                    posVector2_1 -= mDirection * checkAttackDistance;
                    lineTroopData.chargeLine = new TwoDimensionLine();
                    lineTroopData.chargeLine.PointToLineInit(mStartLine, posVector2_1);

                }
                else
                {
                    //为终点初始化直线
                    Vector2 posVector2 = new Vector2(lineTroopData.checkDistancePos.position.x, lineTroopData.checkDistancePos.position.y);
                    switch (m_MarchType)
                    {
                        case default(MarchType):
                            posVector2 -= mDirection * checkAttackDistance;
                            break;
                    }
                    lineTroopData.endPosLine.PointToLineInit(mStartLine, posVector2);
                }
            }
        }
        #region 更新部队动画数据

        /// <summary>
        /// 创建出来一个部队占用对象
        /// </summary>
        private void CreateArmyItem(int _index)
        {
            // An empty object at the troop's start slot; Update_test moves its world position and
            // tests it against the troop's lines.
            GameObject obj = new GameObject("armyObj");
            Transform tran = GetStartTran(_index);
            obj.transform.SetParent(tran);

            obj.transform.localPosition = Vector3.zero;

            MapLineTroopData mapTroopData = new MapLineTroopData(obj);
            mapTroopData.StartPos = mapTroopData.obj.transform.position;

            //决定终点
            int _value = -1;

            // Both branches give _index modulo the end-point count, so troops wrap around the end
            // points: with 5 end points troop 6 uses end point 1. The count must be above zero.
            if (_index < mEndPosCount)
            {
                _value = _index % mEndPosCount;
            }
            else
            {
                _value = _index % mEndPosCount;
            }

            // For some troop counts the first troops trade end points: with 4, 6 or 8 troops
            // points 1 and 2 swap; with 5 or 7, points 3, 4 and 5 become 4, 5 and 3. The <= test
            // includes the troop at index mEndPosCount.
            switch (armyCount)
            {
                case 4:
                case 6:
                case 8:
                    if (_index <= mEndPosCount)
                    {
                        switch (_value)
                        {
                            case 1:
                                _value = 2;
                                break;
                            case 2:
                                _value = 1;
                                break;
                        }
                    }
                    break;
                case 5:
                case 7:
                    if (_index <= mEndPosCount)
                    {
                        switch (_value)
                        {
                            case 3:
                                _value = 4;
                                break;
                            case 4:
                                _value = 5;
                                break;
                            case 5:
                                _value = 3;
                                break;
                        }
                    }
                    break;
            }

            mapTroopData.endPos = mEndPosTranList[_value].transform;

            // Troops from index mEndPosCountHalf on check against end point mEndPosCountHalf,
            // earlier ones against end point 0; with 6 end points troops 0 to 2 use child 0 and
            // troops 3 and up use child 3.
            int indexValue = 0;
            if (_index >= mEndPosCountHalf)
            {
                indexValue = mEndPosCountHalf;
            }
            else
            {
                indexValue = 0;
            }

            //决定检查点
            mapTroopData.checkDistancePos = mEndPosTranList[indexValue].transform;

            //终点直线
            mapTroopData.endPosLine = new TwoDimensionLine();

            //因为是之后才创建 所以手动添加
            mPosRotate.AddRotateObj(mapTroopData.endPos);

            mapTroopData.obj = obj;
            // Ties the troop to its record by index, so data.MarchList must hold at least _index +
            // 1 entries.
            mapTroopData.armyData = data.MarchList[_index];
            armyList.Add(mapTroopData);
        }

        /// <summary>
        /// Maps a troop index to its start slot. Counts one to nine use the fixed tables, so _index
        /// must be below armyCount. Larger counts fill columns of three in row order 2, 0, 4: index
        /// 10 gives 10 % 3 = 1, column 3, row 0, local position (-6, 1.14). The column index / 3
        /// must stay below the 10 columns built, so indices up to 29 fit.
        /// </summary>
        private Transform GetStartTran(int _index)
        {
            Transform tran = null;
            Vector2[] mCountList = null;
            switch (armyCount)
            {
                case 1:
                    mCountList = one;
                    break;
                case 2:
                    mCountList = two;
                    break;
                case 3:
                    mCountList = three;
                    break;
                case 4:
                    mCountList = four;
                    break;
                case 5:
                    mCountList = five;
                    break;
                case 6:
                    mCountList = six;
                    break;
                case 7:
                    mCountList = seven;
                    break;
                case 8:
                    mCountList = eight;
                    break;
                case 9:
                    mCountList = nine;
                    break;
            }

            Vector2 slot = new Vector2();

            if (mCountList == null)
            {
                switch (_index % 3)
                {
                    case 0:
                        slot = new Vector2(_index / 3, 2);
                        break;
                    case 1:
                        slot = new Vector2(_index / 3, 0);
                        break;
                    case 2:
                        slot = new Vector2(_index / 3, 4);
                        break;
                }

            }
            else
            {
                slot = mCountList[_index];
            }


            tran = mStartPos[(int)slot.x][(int)slot.y];
            return tran;
        }


        /// <summary>
        /// Updates the army.
        /// </summary>
        private void UpdateArmy()
        {
            // Unity makes a destroyed component compare equal to null, so this stops work on a
            // destroyed line.
            if (this == null)
                return;

            // Creates only the missing troops; nothing is removed when the count falls.
            if (armyList.Count < armyCount)
            {
                //补充当前的士兵数量
                for (int i = armyList.Count; i < armyCount; i++)
                {
                    CreateArmyItem(i);
                }
            }

            // Each active troop restarts in Move along the current direction; on a changed route
            // it is also snapped back to its slot for SetArmy to fast-forward.
            for (int i = 0; i < armyCount; i++)
            {
                MapLineTroopData state = armyList[i];
                state.state = TroopState.Move;
                state.direction = mDirection;
                if (this.IsDiffentLine)
                {
                    state.obj.transform.localPosition = Vector3.zero;
                }

                // Only the JiJie and Common march types announce a troop item, with a different
                // bool for each.
                switch (Data.m_MarchType)
                {
                    case MarchType.JiJie:
                        Main.Inst.GlobalEvent.DispatchEvent(MapLineEventType.CreateTroopItem, data, state, i, false, mTroopStartLine, isShowGo, mEndLine);
                        break;
                    case MarchType.Common:
                        Main.Inst.GlobalEvent.DispatchEvent(MapLineEventType.CreateTroopItem, data, state, i, true, mTroopStartLine, isShowGo, mEndLine);
                        break;
                }
            }
        }

        /// <summary>
        /// Fast-forwards troops by time already spent: elapsed seconds are (originSpeedTime -
        /// origitLeftTime) / 1000, times mSpeed along mDirection. Example: mSpeed 2,
        /// originSpeedTime 28000, origitLeftTime 18000 give 10 s and 20 units; a troop only 15
        /// units from its end transform is placed on it instead.
        /// </summary>
        private void SetArmy(bool NeedInitPos)
        {
            if (NeedInitPos)
            {
                Vector2 speedDistanceVector2 = mSpeed * ((originSpeedTime - origitLeftTime) / 1000f) * mDirection;


                // A NaN component becomes zero, so that axis adds nothing.
                if (float.IsNaN(speedDistanceVector2.x))
                {
                    speedDistanceVector2.x = 0;
                }
                if (float.IsNaN(speedDistanceVector2.y))
                {
                    speedDistanceVector2.y = 0;
                }

                for (int i = 0; i < armyList.Count; i++)
                {
                    MapLineTroopData mapTroopData = armyList[i];

                    //得出目标距离
                    float m_LineDistance = Vector2.Distance(mapTroopData.obj.transform.position, mapTroopData.endPos.position);

                    //行走了多少距离
                    float m_SpeedDistance = speedDistanceVector2.magnitude;

                    if (m_SpeedDistance >= m_LineDistance)
                    {
                        mapTroopData.obj.transform.position = mapTroopData.endPos.position;
                    }
                    else
                    {
                        mapTroopData.obj.transform.position += new Vector3(speedDistanceVector2.x, speedDistanceVector2.y, 0);
                    }
                }
            }
        }

        /// <summary>
        /// The root moves first so that SetFormationRotate reads the check points at their new
        /// positions.
        /// </summary>
        private void InitPos()
        {
            mTroopRoot.transform.position = beginPos;

            SetFormationRotate();
        }
        #endregion

        #region 数据处理

        /// <summary>
        /// Speed in world units per second: distance from a start point to a target divided by a
        /// remaining time. Target: the end box point for isOnceAttack, 0.65 units past endPos for
        /// isOnceMove (1.3 / 2), else endPos. Start: the last troop's slot moved 0.75 units forward
        /// for default(MarchType), else the first troop's position when continuing, else beginPos.
        /// Continuing divides by origitLeftTime, a fresh build by originSpeedTime; zero gives 1.
        /// Example: 24 units over 12000 ms give 2.
        /// </summary>
        private float GetArmySpeed(bool NeedInitPos)
        {
            float returnValue = 0;

            Vector2 targetPos;

            if (isOnceAttack)
            {
                //中间攻击阶段失败逆行逃跑
                targetPos = new Vector2(mTroopEndPos.position.x, mTroopEndPos.position.y);
            }
            else if (this.isOnceMove)
            {
                targetPos = endPos + this.mDirection * mTroopLength / this.chargeSpeed;
            }
            else
            {
                targetPos = endPos;
            }

            Vector2 fromPos;
            if (m_MarchType == default(MarchType))
            {
                Transform tran = GetStartTran(armyCount - 1);

                fromPos = tran.position;

                fromPos += (checkAttackDistance * mDirection) * 0.5f;
            }
            else if (NeedInitPos)
            {
                fromPos = armyList[0].obj.transform.position;
            }
            else
            {
                fromPos = beginPos;
            }

            if (NeedInitPos)
            {
                float distance = Vector2.Distance(fromPos, targetPos);
                if (origitLeftTime == 0)
                {
                    returnValue = 1;
                }
                else
                {
                    returnValue = distance / (origitLeftTime / 1000f);
                }
            }
            else
            {
                float distance = Vector2.Distance(fromPos, targetPos);
                if (originSpeedTime == 0)
                {
                    returnValue = 1;
                }
                else
                {
                    returnValue = distance / (originSpeedTime / 1000f);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 获取当前第一个军团的位置。
        /// </summary>
        /// <returns>The now army position.</returns>
        public int GetNowArmyPos()
        {
            // Returns 0 without troops; otherwise the tile under the first troop, packed by
            // MapUtils.UVToInt.
            if (armyList.Count == 0)
            {
                return 0;
            }
            GameObject obj = armyList[0].obj;
            int[] pos = mapView.getLiveTileInWorldPos(obj.transform.position, true);
            return MapUtils.UVToInt(pos[0], pos[1]);
        }


        /// <summary>
        /// 根据对象的速度得到 target-to源坐标方向  floatingTarget.transform.position
        /// </summary>
        public MapLineData GetAnimDirection()
        {
            // Fills directionData and the shared lines before the box points: mStartLine goes
            // through beginPos along the direction passed through RotateUVToLeft90, and mEndLine
            // is built from mStartLine and endPos.
            directionData = MathUtils.GetMapArmyDirectionRow(mDirection, 16);

            mStartLine.PointToVectorInit(beginPos, MathUtils.RotateUVToLeft90(mDirection));

            mEndLine.PointToLineInit(mStartLine, endPos);

            MapInfoType targetPosType, sourcePosType;

            // A return leg takes the source type from endPosype and the target type from
            // startPosType.
            if (isGoback)
            {
                sourcePosType = data.mCaptainData.endPosype;
                targetPosType = data.mCaptainData.startPosType;
            }
            else
            {
                targetPosType = data.mCaptainData.endPosype;
                sourcePosType = data.mCaptainData.startPosType;
            }

            // A non-zero sprite id picks the box child of that name and startBoxPos comes from
            // that outline's PointIntersect with endPos and beginPos. Id 0 uses a rectangle of
            // half a tile plus the configured offset, scaled by the tile footprint: tile width 2,
            // offset 0 and startTileSize 3 give (1 + 0) * 3 = 3.
            int sourceId = GameUtils.MarchInfoTypeToSpriteId(sourcePosType, data.mCaptainData.endPosInfo);
            if (sourceId != 0)
            {
                Transform sourceTran = this.mTroopBoxTran.Find(sourceId.ToString());
                Polygon poly = new Polygon(sourceTran, beginPos, true);
                this.startBoxPos = poly.PointIntersect(endPos, beginPos);
            }
            else
            {
                float[] marchBoxOffset = this.GetMarchBoxOffset(data.mCaptainData.endPosInfo, sourcePosType);
                TileQuad tileQuad = new TileQuad(beginPos, (this.mapView.tileSize.x * 0.5f + marchBoxOffset[0]) * startTileSize, (this.mapView.tileSize.y * 0.5f + marchBoxOffset[1]) * startTileSize);
                this.startBoxPos = tileQuad.PointIntersect(endPos, beginPos);
            }

            // The end point is found the same way from the other side; mTroopEndPos is then moved
            // onto it, carrying the end transforms and GetArmySpeed's attack target along.
            int targetId = GameUtils.MarchInfoTypeToSpriteId(targetPosType, data.mCaptainData.endPosInfo);
            if (targetId != 0)
            {
                Transform targetTran = this.mTroopBoxTran.Find(targetId.ToString());
                Polygon poly = new Polygon(targetTran, endPos, true);
                this.endBoxPos = poly.PointIntersect(beginPos, endPos);
            }
            else
            {
                float[] marchBoxOffset = this.GetMarchBoxOffset(data.mCaptainData.endPosInfo, targetPosType);
                TileQuad tileQuad = new TileQuad(endPos, (this.mapView.tileSize.x * 0.5f + marchBoxOffset[0]) * endTileSize, (this.mapView.tileSize.y * 0.5f + marchBoxOffset[1]) * endTileSize);
                this.endBoxPos = tileQuad.PointIntersect(beginPos, endPos);
            }

            this.mTroopEndPos.position = this.endBoxPos;
            return directionData;
        }

        /// <summary>
        /// Offset added to each half tile of the rectangle: for a map city the MarchBoxOffset of
        /// the tile config named by the town config's mapShowType, for monsters and bosses {0, 1},
        /// and {0, 0} for other types or missing config. Callers read indices 0 and 1.
        /// </summary>
        private float[] GetMarchBoxOffset(long _infoSid, MapInfoType _type)
        {
            switch (_type)
            {
                case MapInfoType.mapcity:
                    if (ConfigManager.Instance.IsExistConfigFromDic<MapAreaTownConfig>(_infoSid))
                    {
                        MapAreaTownConfig config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(_infoSid);
                        int tileType = config.mapShowType;
                        if (ConfigManager.Instance.IsExistConfigFromDic<TileMapDataConfig>(tileType))
                        {
                            TileMapDataConfig tileConfig = ConfigManager.Instance.GetConfigFromDic<TileMapDataConfig>(tileType);
                            return tileConfig.MarchBoxOffset;
                        }
                    }
                    break;
                case MapInfoType.monster:
                case MapInfoType.monsterBoss:
                    return new float[] { 0, 1f };
            }
            return new float[2];
        }

        /// <summary>
        /// 根据对象的速度得到 target-to源坐标方向  floatingTarget.transform.position
        /// </summary>
        public MapLineData GetAnimDirection(Vector2 _endPos, Vector2 _beginPos, MapLineTroopData _data)
        {
            // Per-troop overload: stores the unit vector from _beginPos to _endPos as the troop's
            // own movement direction and returns its direction row, leaving the shared
            // directionData untouched.
            Vector2 _direction = (_endPos - _beginPos).normalized;

            _data.direction = _direction;

            MapLineData m_directionData = MathUtils.GetMapArmyDirectionRow(_direction, 16);

            return m_directionData;
        }


        /// <summary>
        /// Endless loop that yields null, so Update_test runs once per frame for as long as the
        /// coroutine lives.
        /// </summary>
        IEnumerator iEUpdate()
        {
            while (true)
            {
                Update_test();
                yield return null;
            }
        }


        /// <summary>
        /// True if any of the first armyCount troops is in Attack; it indexes armyList directly, so
        /// the list needs at least armyCount entries.
        /// </summary>
        private bool GetInShowAttack()
        {
            for (int i = 0; i < armyCount; i++)
            {
                MapLineTroopData mapTroopData = armyList[i];

                if (mapTroopData.state == TroopState.Attack)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Reset by each visible SetData; the next Update_test sets it again and activates
        /// floatingCollider.
        /// </summary>
        private bool IsStart = false;
        /// <summary>
        /// 是否显示攻击。默认是没有显示攻击。
        /// </summary>
        private float mShowAttackTime;

        /// <summary>
        /// 军团时间 移动速度等
        /// </summary>
        private long leftTime;

        /// <summary>
        /// Milliseconds left for walking: leftTime minus the show time and, for isOnceAttack, minus
        /// showAttackTime.
        /// </summary>
        private long origitLeftTime;

        /// <summary>
        /// Milliseconds the whole walk takes, from NeedTime with the same subtractions.
        /// </summary>
        private long originSpeedTime;

        /// <summary>
        /// Last frame's duration in milliseconds.
        /// </summary>
        private float deltaTime;

        /// <summary>
        /// 让军团移动一个动画身位需要的速度
        /// </summary>
        private float mSpeed;

        /// <summary>
        /// Outline points computed by GetAnimDirection; startBoxPos replaces beginPos on return
        /// legs.
        /// </summary>
        private Vector2 endBoxPos;

        private Vector2 startBoxPos;

        /// <summary>
        /// Per-frame step: counts leftTime down, moves each troop that is not attacking, changes
        /// troop states when IsToLineTop reports them on their lines, and finally ends the line
        /// when time runs out.
        /// </summary>
        public void Update_test()
        {
            if (this.data == null)
            {
                return;
            }

            if (!IsStart)
            {
                IsStart = true;
                if (floatingCollider != null)
                {
                    floatingCollider.gameObject.SetActive(IsStart);
                }
            }
            deltaTime = Time.deltaTime*1000;

            // The cast drops the fraction of each frame's milliseconds.
            leftTime -= (int)deltaTime;

            // isEnd is set only by the ending block below; while it is true no troop moves.
            if (isEnd == false)//如果正在播放需要显示的动画。
            {
                for (int i = 0; i < armyCount; i++)
                {
                    // Skips indices beyond armyList or MarchList.
                    if (i < armyList.Count && i < data.MarchList.Count)
                    {
                        MapLineTroopData mapTroopData = armyList[i];
                        GameObject obj = mapTroopData.obj;
                        MapArmyData _MapArmyData = data.MarchList[i];

                        if (obj != null)//跟随
                        {
                            if (isOpenFunc != null && isOpenFunc(_MapArmyData))
                            {
                                // With several troops passing isOpenFunc, the last one in the loop
                                // ends up under the camera.
                                mapView.SetCameraPosition(obj.transform.position, true, true);
                            }

                            // Attacking troops stay still; only the collider update below still
                            // runs for them.
                            if (mapTroopData.state != TroopState.Attack)
                            {
                                Vector2 _troopPos = new Vector2(obj.transform.position.x, obj.transform.position.y);
                                if (m_MarchType == default(MarchType))
                                {
                                    // For default(MarchType), SetTroopItemState is sent every
                                    // frame in which IsToLineTop is true for mStartLine and the
                                    // troop has not faded.
                                    if (this.mStartLine.IsToLineTop(_troopPos) && !mapTroopData.isAlpha)
                                    {
                                        Main.Inst.GlobalEvent.DispatchEvent(MapLineEventType.SetTroopItemState, data, i, true);
                                    }
                                }

                                if (Data.mCaptainData.TargetPosFight)
                                {
                                    switch (m_MarchType)
                                    {
                                        case MarchType.Common:
                                            // Common march: reaching its own end line or mEndLine
                                            // puts the troop into Attack, turns it toward endPos,
                                            // snaps it to its end transform and records the time
                                            // for the attack display, skipping movement.
                                            if (mapTroopData.endPosLine.IsToLineTop(_troopPos) || mEndLine.IsToLineTop(_troopPos))
                                            {
                                                mShowAttackTime = Time.realtimeSinceStartup;

                                                mapTroopData.state = TroopState.Attack;

                                                Vector2 _beginPos = new Vector2(obj.transform.position.x, obj.transform.position.y);

                                                GetAnimDirection(endPos, _beginPos, mapTroopData);

                                                obj.transform.position = mapTroopData.endPos.position;

                                                Main.Inst.GlobalEvent.DispatchEvent(MapLineEventType.TroopItemArrive, data, i, directionData, false);
                                                continue;
                                            }
                                            break;
                                        case default(MarchType):
                                            // Troops that own an end point: reaching endPosLine
                                            // sends them in MoveTo toward their end transform, and
                                            // within 0.1 units of it they switch to Attack.
                                            if (i < mEndPosCount)
                                            {
                                                if (mapTroopData.state == TroopState.MoveTo)
                                                {
                                                    float distance = Vector3.Distance(new Vector3(obj.transform.position.x, obj.transform.position.y), mapTroopData.endPos.position);

                                                    if (distance <= 0.1f)
                                                    {
                                                        mapTroopData.state = TroopState.Attack;

                                                        Vector2 _beginPos = new Vector2(obj.transform.position.x, obj.transform.position.y);

                                                        MapLineData attackData = GetAnimDirection(endPos, _beginPos, mapTroopData);

                                                        Main.Inst.GlobalEvent.DispatchEvent(MapLineEventType.TroopItemArrive, data, i, attackData, false);
                                                        continue;
                                                    }
                                                }
                                                else if (mapTroopData.endPosLine.IsToLineTop(_troopPos))
                                                {
                                                    mapTroopData.state = TroopState.MoveTo;

                                                    Vector2 _endPos = new Vector2(mapTroopData.endPos.position.x, mapTroopData.endPos.position.y);
                                                    Vector2 _beginPos = new Vector2(obj.transform.position.x, obj.transform.position.y);

                                                    MapLineData toPosData = GetAnimDirection(_endPos, _beginPos, mapTroopData);

                                                    Main.Inst.GlobalEvent.DispatchEvent(MapLineEventType.TroopItemGoToPos, data, i, toPosData);
                                                }
                                            }
                                            else
                                            {
                                                // Troops without their own end point: chargeLine
                                                // sends them toward their end transform, alphaLine
                                                // fires one fade event, and endPosLine sets Attack
                                                // without an event; all three tests run in the same
                                                // frame, in this order.
                                                if (mapTroopData.chargeLine.IsToLineTop(_troopPos))
                                                {
                                                    mapTroopData.state = TroopState.MoveTo;

                                                    Vector2 _endPos = new Vector2(mapTroopData.endPos.position.x, mapTroopData.endPos.position.y);
                                                    Vector2 _beginPos = new Vector2(obj.transform.position.x, obj.transform.position.y);

                                                    MapLineData toPosData = GetAnimDirection(_endPos, _beginPos, mapTroopData);

                                                    Main.Inst.GlobalEvent.DispatchEvent(MapLineEventType.TroopItemGoToPos, data, i, toPosData);
                                                }
                                                if (mapTroopData.alphaLine.IsToLineTop(_troopPos) && !mapTroopData.isAlpha)
                                                {
                                                    mapTroopData.isAlpha = true;
                                                    Main.Inst.GlobalEvent.DispatchEvent(MapLineEventType.TroopItemArrive, data, i, directionData, true);
                                                }
                                                if (mapTroopData.endPosLine.IsToLineTop(_troopPos))
                                                {
                                                    mapTroopData.state = TroopState.Attack;
                                                    continue;
                                                }
                                            }
                                            break;
                                    }
                                }

                                // Step is mSpeed times seconds along the troop's own direction.
                                // Example: mSpeed 2 and a 0.02 s frame give 0.04 units; past
                                // mEndLine on a one-off move it doubles to 0.08, and in MoveTo a
                                // further 1.5 times gives 0.12.
                                Vector2 direction = mapTroopData.direction;
                                Vector2 mTweenPosDistance = mSpeed * Time.deltaTime * direction;

                                if (isOnceMove && this.mEndLine.IsToLineTop(obj.transform.position))//如果是主部队的终点
                                {
                                    // The march's function menu is closed once the charge begins.
                                    if (MapFuncMenuManage.Inst.IsOpenMarchDataFuncMent(this.Data))
                                    {
                                        MapFuncMenuManage.Inst.HideFuncMenu(true, true);
                                    }
                                    mTweenPosDistance *= this.chargeSpeed;
                                }

                                if (mapTroopData.state == TroopState.MoveTo)
                                {
                                    mTweenPosDistance *= 1.5f;
                                }

                                Vector3 m_TweenPosDistance = new Vector3(mTweenPosDistance.x, mTweenPosDistance.y, 0);

                                // A NaN or infinite component cancels the whole step for this
                                // frame.
                                if (float.IsNaN(m_TweenPosDistance.x) || float.IsInfinity(m_TweenPosDistance.x))
                                {
                                    m_TweenPosDistance = Vector3.zero;
                                }

                                if (float.IsNaN(m_TweenPosDistance.y) || float.IsInfinity(m_TweenPosDistance.y))
                                {
                                    m_TweenPosDistance = Vector3.zero;
                                }

                                Vector3 mImpactPos = obj.transform.position + m_TweenPosDistance;

                                obj.transform.position = mImpactPos;
                            }

                            // Each troop overwrites FloatingTarget, so it ends on the last troop
                            // with an object.
                            if (floatingCollider != null)
                            {
                                floatingCollider.FloatingTarget = obj.transform;
                                floatingCollider.transform.SetAsFirstSibling();
                            }
                        }
                    }
                }
            }

            // Ends when the countdown is below zero or the frame was longer than the time left;
            // with leftTime 0 and a non-zero frame the division is infinite and the test passes.
            // On the dummy map a line ending at a map city is kept.
            if (leftTime < 0 || (deltaTime / leftTime > 1))
            {
                if (!MapModel.Instance.DummyMap || data.mCaptainData.endPosype != MapInfoType.mapcity)
                {
                    // Waits until showAttackTime (4 s) has passed since the last recorded attack,
                    // freezing troops meanwhile; mShowAttackTime is only set by Common arrivals,
                    // and while it is 0 the wait counts from startup.
                    float t = showAttackTime - (Time.realtimeSinceStartup - mShowAttackTime);
                    if (t > 0)
                    {
                        isEnd = true;
                        return;
                    }
                    else
                    {
                        isEnd = false;
                    }
                    // A deferred update from UpMapMarchData replaces the ending instead of
                    // destroying the line, after closing the march menu.
                    if (mUpdateCall != null)
                    {
                        if (MapFuncMenuManage.Inst.IsOpenMarchDataFuncMent(Data))
                        {
                            MapFuncMenuManage.Inst.HideFuncMenu(true, true);
                        }
                        mUpdateCall.Invoke();
                        mUpdateCall = null;
                    }
                    else
                    {
                        DestroyLine();
                    }
                }
            }
        }

        /// <summary>
        /// 是否已经动画完成
        /// </summary>
        private bool isEnd = false;

        /// <summary>
        /// 当接收到更新的军团数据的时候  触发UPDATE
        /// </summary>
        private HonorCore.Misc.CallBack mUpdateCall;

        /// <summary>
        /// Unregisters the march and destroys the object at once; Unity then runs OnDestroy.
        /// </summary>
        private void DestroyLine()
        {
            MapEffectManage.Inst.RemoveMapLine(data);
            DestroyImmediate(gameObject);
        }

        /// <summary>
        /// Destroys the floating collider and each troop object and empties the list; when a record
        /// exists it also closes the march menu, unregisters the line and dispatches DestroyLine.
        /// </summary>
        public void OnDestroy()
        {
            if (this.floatingCollider != null)
            {
                Destroy(this.floatingCollider.gameObject);
            }
            for (int i = 0; i < armyList.Count; i++)
            {
                GameObject obj = armyList[i].obj;
                Destroy(obj);
            }

            armyList.Clear();

            if (Data != null)
            {
                if (MapFuncMenuManage.Inst.IsOpenMarchDataFuncMent(Data))
                {
                    MapFuncMenuManage.Inst.HideFuncMenu(true, true);
                }

                MapEffectManage.Inst.RemoveMapLine(data);

                Main.Inst.GlobalEvent.DispatchEvent(MapLineEventType.DestroyLine, data);

            }
            StopCoroutine(iEUpdate());
        }
    }
}
