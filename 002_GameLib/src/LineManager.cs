/*
 * Keeps the march reports on the world map and the on-screen march lines that draw them, and links
 * the two through global events. UpMapMarchData groups incoming MapArmyData into MapMarchData
 * reports held in AllMapMarchData. The line events then create, update, animate and destroy
 * MarchItem objects in m_MarchDataList, matching each item to a report through
 * MapMarchData.Equals. Init must run before any event arrives, since it resolves the scene roots
 * and subscribes the handlers; Dispose undoes both. Destroyed lines go back to a per-army-type
 * pool, and a line whose march starts later is attached by a timer tracked in m_callBackList.
 */
using System;
using System.Collections.Generic;
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.Components;
using UnityEngine;
using UnityEngine.UI;
using HorizontalWrapMode = UnityEngine.UI.HorizontalWrapMode;
using VerticalWrapMode = UnityEngine.UI.VerticalWrapMode;

namespace GameLib
{
    /// <summary>
    /// All state lives in instance fields reached through Inst. Dispose clears its collections but
    /// leaves _inst set, so a later Init works on the same instance.
    /// </summary>
    public class LineManager
    {
        /// <summary>
        /// 单件
        /// </summary>
        private static LineManager _inst;
        /// <summary>
        /// Creates the instance on first access and returns that same object afterwards.
        /// </summary>
        public static LineManager Inst
        {
            get
            {
                if (_inst == null)
                {
                    _inst = new LineManager();
                }
                return _inst;
            }
        }

        /// <summary>
        /// 军情战报数据
        /// </summary>
        public List<MapMarchData> AllMapMarchData = new List<MapMarchData>();

        /// <summary>
        /// 行军界面的根物体
        /// </summary>
        private Transform lineRoot;

        /// <summary>
        /// 动态行军线的根物体
        /// </summary>
        private Transform m_LineRunnigRoot;

        /// <summary>
        /// 行军信息+行军buff+架马部队的根物体
        /// </summary>
        private Transform m_UIRoot;

        /// <summary>
        /// 移动部队缓存的根物体
        /// </summary>
        private Transform m_TroopItemRoot;

        /// <summary>
        /// 动态行军线的缓存
        /// </summary>
        private GameObject m_LineImagePrefab;

        /// <summary>
        /// 行军数据链表
        /// </summary>
        private List<MarchItem> m_MarchDataList = new List<MarchItem>();
        private List<MarchItem> m_PlayAttackList = new List<MarchItem>();

        /// <summary>
        /// 缓存动态行军线的链表
        /// </summary>
        private Dictionary<ArmyType, List<MarchItem>> m_CachedMarchDataDicList = new Dictionary<ArmyType, List<MarchItem>>();

        /// <summary>
        /// 动态行军线的缓存上限
        /// </summary>
        private readonly int MaxCachedCount = 70;

        /// <summary>
        /// Pairs a report with the delayed action that will attach its line, so the pending timer
        /// can be found by report and then run early or cancelled.
        /// </summary>
        class MapArmyDataCallBack
        {
            public MapMarchData data;
            public Action callBack;

            public MapArmyDataCallBack(MapMarchData data, Action callBack)
            {
                this.data = data;
                this.callBack = callBack;
            }
        }
        /// <summary>
        /// Holds one pending entry per report, matched with MapMarchData.Equals: CreateLine removes
        /// an existing entry for the report before adding a new one.
        /// </summary>
        List<MapArmyDataCallBack> m_callBackList = new List<MapArmyDataCallBack>();
 
        /// <summary>
        /// 添加军情战报
        /// </summary>
        /// <param name="_armyData"></param>
        /// <returns></returns>
        public MapMarchData UpMapMarchData(MapArmyData _armyData)
        {
            // Returns the report the army data now belongs to; every path either finds an existing
            // report or appends a new one to AllMapMarchData.
            MapMarchData mapMarchData = null;
            //判断是否是集结打怪
            if (_armyData.State == FormationState.JiJieDaGuai)
            {
                // Gathering-against-monster data joins the first report whose captain has the same
                // TeamUID, where AddMapArmyData replaces an equal entry or appends. A new report
                // is created only if none accepts it.
                for (int i = 0; i < AllMapMarchData.Count; i++)
                {
                    var mapData = AllMapMarchData[i];
                    if (mapData.AddMapArmyData(_armyData) == true)
                    {
                        return mapData;
                    }
                }
                mapMarchData = new MapMarchData(_armyData);
                AllMapMarchData.Add(mapMarchData);
                return mapMarchData;
            }
            //查询所属军情战报是否已经存在,从后往前遍历判断，因为集结队伍新加入的在末尾
            for (int i = AllMapMarchData.Count - 1; i >= 0; i--)
            {
                // The loop runs backwards so that RemoveAt(i) below does not shift the entries
                // still to be visited.
                var mapData = AllMapMarchData[i];
                if (mapData.ContainMapArmyData(_armyData))
                {
                    // A LiaoDuan report keeps its other members; only this data leaves it and
                    // starts a new report of its own.
                    if (mapData.m_MarchType == MarchType.LiaoDuan)
                    {
                        // When this data is the only member left, the whole line is destroyed;
                        // DestroyLine also removes the report from AllMapMarchData.
                        if (mapData.MarchList.Count == 1)
                        {
                            DestroyLine(AllMapMarchData[i]);
                        }
                        else
                        {
                            mapData.RemoveMapArmyData(_armyData);
                        }
                        mapMarchData = new MapMarchData(_armyData);
                        AllMapMarchData.Add(mapMarchData);
                        return mapMarchData;
                    }
                    else
                    {
                        // For other march types the old report is dropped from the list without
                        // destroying its line, and the scan continues. Every older report holding
                        // this data is removed before a fresh one is added below.
                        AllMapMarchData.RemoveAt(i);
                    }
                }
            }
            // Reached when no LiaoDuan report held the data; the new report goes to the end of the
            // list.
            mapMarchData = new MapMarchData(_armyData);
            AllMapMarchData.Add(mapMarchData);
            return mapMarchData;
        }

        public MapMarchData GetMapMarchDataByTeamUID(string teamUID)
        {
            // Returns null for the TeamUID "0", for a missing or empty list, and when no captain
            // has that TeamUID; otherwise it returns the first match in list order.
            if (teamUID.Equals("0") || AllMapMarchData == null || AllMapMarchData.Count < 1)
            {
                return null;
            }
            return AllMapMarchData.Find(p => p.mCaptainData.TeamUID == teamUID);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="lineRoot"></param>
        /// <param name="horseRoot"></param>
        public void Init(Transform lineRoot, Transform horseRoot)
        {
            // Kept so that Dispose can destroy it and the delayed line callback can tell whether
            // the manager is still set up.
            this.lineRoot = lineRoot;

            // 获取引用
            m_LineImagePrefab = lineRoot.Find("LineImagePrefab").gameObject;
            // Children are looked up by exact name; Transform.Find returns null when a child is
            // missing.
            m_LineRunnigRoot = lineRoot.Find("LineRunnigRoot");
            m_TroopItemRoot = lineRoot.Find("LineTroopRoot");

            m_UIRoot = horseRoot;
            // The horse root is moved under the UI back layer, with its anchored position reset to
            // zero and its scale to one, so it lines up with that layer.
            AorUIManager manager = AppMain.Instance.GetManager<AorUIManager>();
            m_UIRoot.SetParent(manager.UIBackLayer.transform);
            RectTransform uiRtf = m_UIRoot.GetComponent<RectTransform>();
            uiRtf.anchoredPosition = Vector2.zero;
            m_UIRoot.localScale = Vector3.one;
            // As the first sibling it is drawn before, and therefore behind, the rest of the back
            // layer.
            m_UIRoot.SetAsFirstSibling();// 提到最后面
            // Removes any line objects already under the running-line root before new ones are
            // added.
            UIUtils.ClearChildren(m_LineRunnigRoot);
            // Handlers are subscribed last, after all roots are resolved, because the handlers use
            // them.
            init();
        }

        /// <summary>
        /// line管理类的初始化
        /// </summary>
        private void init()
        {
            // Subscribes seven handlers. Dispose removes exactly these seven, so any handler added
            // here must also be removed there.
            Main.Inst.GlobalEvent.AddEvent(MapLineEventType.CreateLine, CreateLine);
            Main.Inst.GlobalEvent.AddEvent(MapLineEventType.UpdateMapArmyData, UpdateMapArmyData);
            Main.Inst.GlobalEvent.AddEvent(MapLineEventType.DestroyLine, DestroyLine);
            Main.Inst.GlobalEvent.AddEvent(MapLineEventType.CreateTroopItem, CreateTroopItemEvent);
            Main.Inst.GlobalEvent.AddEvent(MapLineEventType.TroopItemArrive, TroopItemArrive);
            Main.Inst.GlobalEvent.AddEvent(MapLineEventType.TroopItemGoToPos, TroopItemGoToPos);
            Main.Inst.GlobalEvent.AddEvent(MapLineEventType.SetTroopItemState, UpdateTroopItemState);
        }

        /// <summary>
        /// 移动部队状态
        /// </summary>
        /// <param name="args"></param>
        private void UpdateTroopItemState(params object[] args)
        {
            // Event arguments are positional: report, troop index, state. A wrong type at any
            // position makes the cast throw InvalidCastException.
            MapMarchData _data = (MapMarchData)args[0];
            int index = (int)args[1];
            bool state = (bool)args[2];
            // Unlike TroopItemArrive, this loop does not stop at the first match, so every line
            // equal to the report is updated.
            for (int i = 0; i < m_MarchDataList.Count; i++)
            {
                if (m_MarchDataList[i]._MapArmyData.Equals(_data))
                {
                    MarchItem value = m_MarchDataList[i];
                    value.SetTroopState(_data,index,state);
                }
            }
        }

        /// <summary>
        /// Arguments are report, troop index and target line data; each matching line plays the
        /// move animation for that troop.
        /// </summary>
        private void TroopItemGoToPos(params object[] args)
        {
            MapMarchData _data = (MapMarchData)args[0];
            int index = (int) args[1];
            MapLineData _lineData = (MapLineData)args[2];
            for (int i = 0; i < m_MarchDataList.Count; i++)
            {
                if (m_MarchDataList[i]._MapArmyData.Equals(_data))
                {
                    MarchItem value = m_MarchDataList[i];
                    value.PlayMoveToAnimation(index, _lineData);
                }
            }
        }

        /// <summary>
        /// 创建移动部队
        /// </summary>
        /// <param name="args"></param>
        private void CreateTroopItemEvent(params object[] args)
        {
            // Seven positional arguments: report, troop data, index, attack flag, own line,
            // show-origin flag and the other line.
            MapMarchData _marchData = (MapMarchData)args[0];
            MapLineTroopData troopData = (MapLineTroopData)args[1];
            int index =(int) args[2];
            bool _state= (bool) args[3];
            TwoDimensionLine _line = (TwoDimensionLine)args[4];
            bool _isShowGo= (bool) args[5];
            TwoDimensionLine _endLine =(TwoDimensionLine) args[6];
            // If this report's line is still waiting on its start timer, the callback runs now so
            // the line is in m_MarchDataList before the troop is attached. The entry and its timer
            // are then dropped.
            if (m_callBackList.Exists(v => v.data.Equals(_marchData)))
            {
                var marchData = m_callBackList.Find(v => v.data.Equals(_marchData));
                if (marchData.callBack != null)
                {
                    marchData.callBack.Invoke();
                }
                m_callBackList.Remove(marchData);
                HonorCore.Time.TimerManager.RemoveTimer(marchData.callBack);
            }
            CreateTroopItem(_marchData,troopData,index,_state,_line,_isShowGo,_endLine);
        }

        /// <summary>
        /// 创建行军buff+行军信息+架马部队根物体的逻辑
        /// </summary>
        /// <param name="_marchData"></param>
        /// <param name="troopData">部队数据</param>
        /// <param name="index">第几个</param>
        /// <param name="_state">是否是攻防 1攻 0防</param>
        /// <param name="_line">当前势力线路</param>
        /// <param name="_isShowGo">是否显示从哪来</param>
        /// <param name="_endLine">另外一个线路的</param>
        private void CreateTroopItem(MapMarchData _marchData, MapLineTroopData troopData, int index, bool _state, TwoDimensionLine _line, bool _isShowGo,TwoDimensionLine _endLine)
        {

            // Every line equal to the report gets the troop; if none matches yet, no troop is
            // created.
            for (int i = 0; i < m_MarchDataList.Count; i++)
            {
                if (m_MarchDataList[i]._MapArmyData.Equals(_marchData))
                {
                    MarchItem value = m_MarchDataList[i];
                    value.InitTroop(_marchData, troopData, index, _state, _line, _isShowGo, _endLine);
                }
            }

        }

        /// <summary>
        /// 部队走到目的点
        /// </summary>
        /// <param name="args"></param>
        private void TroopItemArrive(params object[] args)
        {
            // Arguments are report, troop index, line data and state flag. Only the first matching
            // line reacts, because every switch branch returns.
            MapMarchData _data = (MapMarchData)args[0];
            int index = (int)args[1];
            MapLineData _lineData = (MapLineData) args[2];
            bool _state = (bool)args[3];
            for (int i = 0; i < m_MarchDataList.Count; i++)
            {
                if (m_MarchDataList[i]._MapArmyData.Equals(_data))
                {
                    MarchItem value = m_MarchDataList[i];
                    // Common marches switch to the attack animation. LiaoDuan marches fade the
                    // troop when the flag is true and otherwise switch its attack state. Other
                    // types do nothing.
                    switch (value._MapArmyData.m_MarchType)
                    {
                        case MarchType.Common:
                            value.PlayAttackAnimation(index, _lineData);
                            return;
                        case MarchType.LiaoDuan:
                            if (_state)
                            {
                                value.SetAlpha(index,_lineData);
                            }
                            else
                            {
                                value.SwitchAttackState(index, _lineData);
                            }
                            return;
                        default:
                            return;
                    }
                    
                }
            }
        }

        /// <summary>
        /// 检测是否有该线的情况
        /// </summary>
        /// <param name="_armyData"></param>
        /// <returns></returns>
        private MarchItem FindMarchData(MapArmyData _armyData)
        {
            // Matches by membership through ContainMapArmyData rather than by report equality;
            // returns the first such line, or null.
            var state = m_MarchDataList.Exists(v => v._MapArmyData.ContainMapArmyData(_armyData));
            if (state == false)
            {
                return null;
            }
            return m_MarchDataList.Find(v => v._MapArmyData.ContainMapArmyData(_armyData));
        }

        /// <summary>
        /// 新建线
        /// </summary>
        /// <param name="args"></param>
        private void CreateLine(params object[] args)
        {
            // Arguments are report, camera, direction and start tile view; the camera and tile
            // view are used only when a new line object has to be built.
            MapMarchData _data = args[0] as MapMarchData;
            Camera _camera = args[1] as Camera;
            MapLineData _direction = (MapLineData)args[2];
            MapTileView _startTileView = args[3] as MapTileView;

            // A line already exists for an equal report, so the event becomes an update instead of
            // creating a second line.
            if (m_MarchDataList.Exists(v => v._MapArmyData.Equals(_data)))
            {
                //更新
                UpdateMapArmyData(_data, _direction);
                return;
            }
            // Makes sure the pool list for the captain's army type exists; DestroyLine only pools
            // into lists created here.
            if (!m_CachedMarchDataDicList.ContainsKey(_data.mCaptainData.armyType))
            {
                m_CachedMarchDataDicList[_data.mCaptainData.armyType] = new List<MarchItem>();
            }
            // A pooled line of the same army type is reused, taken from the front of its list.
            if (m_CachedMarchDataDicList[_data.mCaptainData.armyType].Count > 0)
            {   //找缓存的
                var _marchData = m_CachedMarchDataDicList[_data.mCaptainData.armyType][0];
                m_CachedMarchDataDicList[_data.mCaptainData.armyType].RemoveAt(0);
                // Seconds until the captain's march starts. For example, startTime 1005 at a
                // current time of 1000 gives 5, so the line is attached by a 5-second timer; zero
                // or a negative value attaches it now.
                float waitTime = _data.mCaptainData.startTime - HonorCore.Time.TimeKit.GetSecondTime();
                if (waitTime > 0)
                {
                   Action callBack  = new Action(() =>
                    {
                        // If the line root has since been destroyed, the pooled line goes back to
                        // its pool, provided that pool list still exists, instead of being shown.
                        if (null != this.lineRoot)
                        {
                            AddLine(_marchData);
                            _marchData.UpdateMapArmyData(_data, _direction);
                            _marchData.InitLine(_data, _direction);
                        }
                        else
                        {
                            if (m_CachedMarchDataDicList != null)
                            {
                                if (m_CachedMarchDataDicList.ContainsKey(_data.mCaptainData.armyType))
                                {
                                    m_CachedMarchDataDicList[_data.mCaptainData.armyType].Add(_marchData);
                                }
                            }
                        }
                        // Whether the timer fires it or it is run early, the callback removes its
                        // own pending entry and timer.
                        if (m_callBackList.Exists(v => v.data.Equals(_data)))
                        {
                            var marchData = m_callBackList.Find(v => v.data.Equals(_data));
                            HonorCore.Time.TimerManager.RemoveTimer(marchData.callBack);
                            m_callBackList.Remove(marchData);
                        }
                      });

                    // Replaces any earlier pending start for the same report, so only the newest
                    // timer can attach the line.
                    if (m_callBackList.Exists(v => v.data.Equals(_data)))
                    {
                        var marchData = m_callBackList.Find(v => v.data.Equals(_data));
                        HonorCore.Time.TimerManager.RemoveTimer(marchData.callBack);
                        m_callBackList.Remove(marchData);
                    }
                    MapArmyDataCallBack mapdata = new MapArmyDataCallBack(_data, callBack);
                    m_callBackList.Add(mapdata);
                    // The entry is added to m_callBackList before the timer starts, so
                    // CreateTroopItemEvent, UpdateMapArmyData and DestroyLine can find it.
                    HonorCore.Time.TimerManager.AddTimer(waitTime, mapdata.callBack,true,false);
                }
                else
                {
                    // Registers the line, refreshes its data, then initialises its drawing; the
                    // delayed path keeps this same order.
                    AddLine(_marchData);
                    _marchData.UpdateMapArmyData(_data, _direction);
                    _marchData.InitLine(_data, _direction);
                }

            }
            else
            {
                Transform lineTran = null;
                // Without the template found in Init, no new line can be built and the event is
                // ignored.
                if (null == m_LineImagePrefab)
                    return;
                // Clones the template, activates the clone and places it under the running-line
                // root at unit scale.
                lineTran = UIUtils.AddChild(m_LineImagePrefab, null, true).transform;
                lineTran.gameObject.SetActive(true);
                lineTran.SetParent(m_LineRunnigRoot);
                lineTran.localScale = Vector3.one;
                // A new line is initialised before it is registered and, unlike a pooled one, is
                // not delayed by the start time.
                MarchItem marchData = new MarchItem(lineTran,m_UIRoot ,_camera,_startTileView,m_TroopItemRoot);
                marchData.InitLine(_data, _direction);
                AddLine(marchData);
            }
        }

        /// <summary>
        /// 更新军情战报
        /// </summary>
        /// <param name="args"></param>
        private void UpdateMapArmyData(params object[] args)
        {
            // Arguments are report and direction.
            MapMarchData _data = args[0] as MapMarchData;
            MapLineData _direction = (MapLineData)args[1];
            // A pending delayed start is run first, so the line is present to receive the update
            // below.
            if (m_callBackList.Exists(v => v.data.Equals(_data)))
            {
                var marchData = m_callBackList.Find(v => v.data.Equals(_data));
                if (marchData.callBack != null)
                {
                    marchData.callBack.Invoke();
                }
                m_callBackList.Remove(marchData);
                HonorCore.Time.TimerManager.RemoveTimer(marchData.callBack);
            }
            // Only the first equal line is updated.
            for (int i = 0; i < m_MarchDataList.Count; i++)
            {
                if (m_MarchDataList[i]._MapArmyData.Equals(_data))
                {
                    m_MarchDataList[i].UpdateMapArmyData(_data, _direction);
                    break;
                }
            }
        }
        
        /// <summary>
        /// 删除行军buff+行军信息+架马根物体
        /// </summary>
        /// <param name="args"></param>
        void DestroyLine(params object[] args)
        {
            // Cancels any pending start for the report before tearing its line down, so a timer
            // cannot attach a destroyed line later.
            MapMarchData _data = args[0] as MapMarchData;
            if (m_callBackList.Exists(v => v.data.Equals(_data)))
            {
                var pending = m_callBackList.Find(v => v.data.Equals(_data));
                HonorCore.Time.TimerManager.RemoveTimer(pending.callBack);
                m_callBackList.Remove(pending);
            }
            for (int i = 0; i < m_MarchDataList.Count; i++)
            {
                if (m_MarchDataList[i]._MapArmyData.Equals(_data))
                {
                    MarchItem lineImage = m_MarchDataList[i];
                    // A line is pooled only while its army type's pool holds fewer than
                    // MaxCachedCount (70) lines; with 70 already pooled, it is disposed instead.
                    if (m_CachedMarchDataDicList.ContainsKey(_data.mCaptainData.armyType) && m_CachedMarchDataDicList[_data.mCaptainData.armyType].Count < MaxCachedCount)
                    {
                        lineImage.Cache();
                        m_CachedMarchDataDicList[_data.mCaptainData.armyType].Add(lineImage);
                    }
                    else
                    {
                        lineImage.Dispose();
                    }
                    // Whether pooled or disposed, the line is removed from the active list.
                    RemoveLine(lineImage);
                }
            }
            // The report leaves AllMapMarchData whether or not a line was found for it.
            AllMapMarchData.Remove(_data);
        }

        /// <summary>
        /// 添加行军header
        /// </summary>
        /// <param name="data"></param>
        public void AddLine(MarchItem data)
        {
            // Ignores a line that is already listed, so a reused pooled line is never added twice.
            if (!m_MarchDataList.Contains(data))
                m_MarchDataList.Add(data);
        }
        
        /// <summary>
        /// 删除行军header
        /// </summary>
        /// <param name="data"></param>
        public void RemoveLine(MarchItem data)
        {
            // Only unregisters the line; pooling or disposing it is up to the caller.
            m_MarchDataList.Remove(data);
        }

        /// <summary>
        /// 清空行军线
        /// </summary>
        public void ClearLine()
        {
            // Disposes every active line; lines waiting in m_CachedMarchDataDicList are not
            // touched.
            for (int i = 0; i < m_MarchDataList.Count; i++)
            {
                m_MarchDataList[i].Dispose();
            }
            m_MarchDataList.Clear();
        }

        /// <summary>
        /// 更新方法
        /// </summary>
        public void update()
        {
            // Forwards the update to each non-null active line.
            for (int i = 0; i < m_MarchDataList.Count; i++)
            {
                if (m_MarchDataList[i] != null)
                {
                    m_MarchDataList[i].update();
                }
            }
        }

        /// <summary>
        /// Reverses Init: removes the seven handlers, disposes the active lines, empties all
        /// collections and destroys the three root objects.
        /// </summary>
        public void Dispose()
        {
            Main.Inst.GlobalEvent.RemoveEvent(MapLineEventType.CreateLine, CreateLine);
            Main.Inst.GlobalEvent.RemoveEvent(MapLineEventType.UpdateMapArmyData, UpdateMapArmyData);
            Main.Inst.GlobalEvent.RemoveEvent(MapLineEventType.DestroyLine, DestroyLine);
            Main.Inst.GlobalEvent.RemoveEvent(MapLineEventType.CreateTroopItem, CreateTroopItemEvent);
            Main.Inst.GlobalEvent.RemoveEvent(MapLineEventType.TroopItemArrive, TroopItemArrive);
            Main.Inst.GlobalEvent.RemoveEvent(MapLineEventType.TroopItemGoToPos, TroopItemGoToPos);
            Main.Inst.GlobalEvent.RemoveEvent(MapLineEventType.SetTroopItemState, UpdateTroopItemState);
            ClearLine();
            m_MarchDataList.Clear();
            m_callBackList.Clear();
            AllMapMarchData.Clear();
            m_CachedMarchDataDicList.Clear();
            // Uses Unity's implicit bool conversion, which is false for a destroyed object as well
            // as for null.
            if (lineRoot)
            {
                GameObject.Destroy(lineRoot.gameObject);
            }

            if (m_UIRoot != null)
            {
                GameObject.Destroy(m_UIRoot.gameObject);
            }

            if (m_TroopItemRoot != null)
            {
                GameObject.Destroy(m_TroopItemRoot.gameObject);
            }
        }
    }
}
