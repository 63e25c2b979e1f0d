/*
 * Runs the task window. It builds one tab for each visible task type: main line, active, and city
 * when the town task model has tasks. Each tab change rebuilds the task list, the reward panel and
 * the action buttons for the chosen task. Task data flows from TaskSystemModel or MapTownTaskModel
 * through filtering and sorting in RefreshTaskPanel. The list goes into the main-line node and
 * into a scroll list filled one frame later by a coroutine, and the chosen task's rewards and
 * state then drive the right-hand panel. mSelectType, mIndex and mSelectItemData are the selection
 * state that every refresh and click handler reads and writes; OnStart must run first, since it
 * resolves the child nodes, registers the global events that OnDestroy removes and opens the tab
 * asked for in StartArgs.
 */
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.GUI.AorUI.Components;
using HonorFore.GUI.AorUI.layout;
using System;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HonorCore.Net;
using DG.Tweening;
using HonorCore.Config;
using HonorCore.Net.Erl;

namespace GameLib
{
    /// <summary>
    /// Window class; OnStart and OnDestroy are overridden for setup and teardown, while OnEnable
    /// only forwards to the base.
    /// </summary>
    public class TaskSystemWindow : AorWindowBase
    {
        #region --成员变量--
        /// <summary>
        /// 中间内容区
        /// </summary>
        private Transform mTaskContent;
        /// <summary>
        /// 列表-滚动容器
        /// </summary>
        private ScrollRect mScrollRect;
        /// <summary>
        /// 列表-滚动列表功能
        /// </summary>
        private MyScrollList mMyScrollList;
        /// <summary>
        /// 右侧内容区-物品内容区
        /// </summary>
        private Transform mAwardItemContent;
        /// <summary>
        /// 右侧内容区-资源内容区
        /// </summary>
        private Transform mAwardResourceContent;
        /// <summary>
        /// 右侧内容区-前往按钮
        /// </summary>
        private AorButton mGoToBtn;
        /// <summary>
        /// 右侧内容区-放弃按钮
        /// </summary>
        private AorButton mGiveUpBtn;
        /// <summary>
        /// Title above the task list; it is shown only on the city tab, where it holds today's
        /// taken count against the maximum.
        /// </summary>
        private AorText text_TaskTitle;
        /// <summary>
        /// Window title; each Switch*Panel method sets it to the localized name of its tab.
        /// </summary>
        private AorText txt_Title;
        /// <summary>
        /// Help button: on the city tab it shows a floating text, and on the other tabs it opens
        /// tipPanel.
        /// </summary>
        private AorButton button_help;
        /// <summary>
        /// 右侧内容区-领取按钮名字
        /// </summary>
        private Text mGotoBtnWriting;
        /// <summary>
        /// 特效父节点
        /// </summary>
        private GameObject mEffectLayer;
        /// <summary>
        /// 按钮点击的特效预设
        /// </summary>
        private GameObject mEffectObject;
        /// <summary>
        /// 主线任务显示区域
        /// </summary>
        private GameObject mMainLineShowNode;
        /// <summary>
        /// 活跃任务显示区域
        /// </summary>
        private GameObject mActiveShowNode;
        /// <summary>
        /// 活跃任务宝箱的父节点
        /// </summary>
        private Transform mAwardBoxContent;
        /// <summary>
        /// 活跃宝箱预设
        /// </summary>
        private GameObject mAwardBoxItemPref;
        /// <summary>
        /// 活跃进度
        /// </summary>
        private ProgressBarHandler mIntegralProgress;
        /// <summary>
        /// 当前活跃值
        /// </summary>
        private Text mCurrentIntergral;
        /// <summary>
        /// 剩余活跃值
        /// </summary>
        private Text mInteralNum;
        /// <summary>
        /// 刷新活跃倒计时
        /// </summary>
        private Text mRefreshTime;
        /// <summary>
        /// 关闭按钮
        /// </summary>
        private AorButton mCloseBtn;
        /// <summary>
        /// 提示按钮
        /// </summary>
        private AorButton mTipBtn;
        /// <summary>
        /// Tip panel opened by the help button; clicking it hides it again.
        /// </summary>
        private AorButton tipPanel;
        /// <summary>
        /// 当前选中的类型
        /// </summary>
        private TaskType mSelectType;
        /// <summary>
        /// 当前选中的任务数据
        /// </summary>
        private TaskItemData mSelectItemData;
        /// <summary>
        /// 当前可显示的tag类型
        /// </summary>
        private List<TaskType> mAllShowTaskTypes = new List<TaskType>();

        /// <summary>
        /// Tab strip; tab indexes match positions in mAllShowTaskTypes.
        /// </summary>
        private PageTagManager mPageTagManager;

        /// <summary>
        /// Icon names per tab, kept parallel to mAllShowTaskTypes by RefreshTapButton.
        /// </summary>
        private List<string> _tagNorIconList = new List<string>();

        /// <summary>
        /// Second icon set, also parallel by index; RefreshTapButton passes it to InitData before
        /// _tagNorIconList.
        /// </summary>
        private List<string> _tagSelectIconList = new List<string>();

        /// <summary>
        /// Index of the selected task within the sorted list built by RefreshTaskPanel. On the main
        /// tab, 0 means the main-line node and scroll cell k shows list entry k + 1.
        /// </summary>
        private int mIndex;

        /// <summary>
        /// Tab index last shown successfully; it is -1 until the first open tab is shown and is the
        /// target when a closed tab is rejected.
        /// </summary>
        private int oldIndex = -1;

        /// <summary>
        /// False after a closed tab was rejected, until an open tab is shown again.
        /// </summary>
        private bool lastTypeIsOpen = true;

        /// <summary>
        /// 任务无特殊副本替换
        /// </summary>
        private List<long> mSpecialAddAward;
        #endregion
        #region --生命周期函数--
        /// <summary>
        /// Resolves every child by a fixed path, so a renamed node in the prefab makes Find return
        /// null and the following GetComponent or .gameObject call throw. The tabs are built before
        /// TagClick opens the starting tab.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            mPageTagManager = transform.Find("RightPageTagPref").GetComponent<PageTagManager>();
            mMainLineShowNode = transform.Find("TaskPanel/TaskShowNode/MainLineTask").gameObject;
            mAwardResourceContent = transform.Find("AwardPanel/ScrollList/ResourceContent").transform;
            mAwardItemContent = transform.Find("AwardPanel/ScrollList/ItemContent").transform;
            mScrollRect = transform.Find("TaskPanel/TaskShowNode/ScrollList").GetComponent<ScrollRect>();
            mMyScrollList = transform.Find("TaskPanel/TaskShowNode/ScrollList").GetComponent<MyScrollList>();
            mTaskContent = transform.Find("TaskPanel/TaskShowNode/ScrollList/Content").transform;
            mGoToBtn = UIUtils.GetChild<AorButton>(transform, "AwardPanel/awardBtns/GoToBtn", true);
            mGiveUpBtn = transform.Find("AwardPanel/awardBtns/GiveUpBtn").GetComponent<AorButton>();
            mGotoBtnWriting = UIUtils.GetChild<Text>(mGoToBtn.transform, "Writing", true);
            mEffectLayer = mGoToBtn.transform.Find("EffectLayer").gameObject;
            text_TaskTitle = transform.Find("TaskPanel/TaskShowNode/text_taskTitle").GetComponent<AorText>();
            txt_Title = transform.Find("Background/Txt_Title").GetComponent<AorText>();
            tipPanel = transform.Find("tipDesc").GetComponent<AorButton>();
            button_help = transform.Find("TaskPanel/huangBangContent/Help").GetComponent<AorButton>();
            button_help.onClick.AddListener(()=> {
                GameAudioManager.Inst.PlayAudioByID(113);
                if (mSelectType == TaskType.City)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.getLang("TownTaskCheckDesc"), 0.5f, 0f, false);
                }
                else
                {
                    tipPanel.gameObject.SetActive(true);
                }
            });
            tipPanel.onClick.AddListener(()=> {
                GameAudioManager.Inst.PlayAudioByID(102);
                tipPanel.gameObject.SetActive(false);
            });
            mCloseBtn = UIUtils.GetChild<AorButton>(transform, "Background/closeBtn/close", true);
            mEffectLayer.AddComponent<ParticleHideController>().UseActiveHandle();
            mCloseBtn.onClick.AddListener(OnCloseClick);
            GetSpecialAward();
            mActiveShowNode = transform.Find("TaskPanel/TaskShowNode/TaskWindow_ChestS").gameObject;
            mCurrentIntergral = mActiveShowNode.transform.Find("LOGO/Writing").GetComponent<Text>();
            mIntegralProgress = mActiveShowNode.transform.Find("ProgressBar").GetComponent<ProgressBarHandler>();
            mInteralNum = mIntegralProgress.transform.Find("pgb_bg#/pgb_fillArea#/pgb_fill#/Writing").GetComponent<Text>();
            mAwardBoxContent = mActiveShowNode.transform.Find("AwardBoxContent").transform;
            mRefreshTime = mActiveShowNode.transform.Find("RefreshBG/RefreshTime").GetComponent<Text>();
            mAwardBoxItemPref = mActiveShowNode.transform.Find("ItemPref").gameObject;
            // RefreshView rebuilds the tabs, so the city tab can appear or disappear as town tasks
            // change; these handlers must match the ones removed in OnDestroy.
            AppMain.Instance.GlobalEvent.AddEvent(TaskChangeEvent.RefreshView, RefreshTapButton);
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.CloseTaskView, OnCloseEvent);
            // Builds the tabs now so that TagClick below has tabs to select.
            RefreshTapButton();
            // Starts the active progress bar empty until RefreshActiveBoxList sets real values.
            mIntegralProgress.LoadedBytes = 0f;

            //打开指定标签页
            //strs[0] = 窗口类型
            TaskType toTaskType = TaskType.MainTask; //默认为主线任务
            // StartArgs is expected to be an object array whose first element is a TaskType;
            // anything else keeps the main-line default.
            object[] strs = StartArgs as object[];
            if (strs != null && strs.Length != 0)
            {
                toTaskType = (TaskType)strs[0];
            }
            int closetType = 0;
            // Maps the task type to a tab index using the fixed order from RefreshTapButton: main
            // 0, active 1, city 2. Any type other than main or active goes to 2.
            switch (toTaskType)
            {
                case TaskType.MainTask:
                    closetType = 0;
                    break;
                case TaskType.ActiveTask:
                    closetType = 1;
                    break;
                default:
                    closetType = 2;
                    break;
            }
            mPageTagManager.TagClick(closetType);

            #region -按钮绑定事件-
            // Give-up button: checks the model's abandon limit, requires the selection to be a
            // TownTaskData, asks for confirmation, then abandons through the model and rebuilds
            // the panel. RefreshBtn only shows or hides this button and never changes this
            // listener.
            UIUtils.JustAddOneButtonEvent(mGiveUpBtn, () =>
            {
                //判断是否可放弃任务
                if (!MapTownTaskModel.Inst.IsCanAbandonTask)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("MapTownTask_Tip2", MapTownTaskModel.Inst.MaxCanAbandonCount), 0.5f, 0.0f);
                    return;
                }
                // The button is shown only for unfinished city tasks, whose data is TownTaskData;
                // any other data type here throws.
                TownTaskData data = mSelectItemData as TownTaskData;
                if (data == null)
                {
                    throw new Exception("城池任务数据错误!!");
                }
                PopViewManager.Instance.ShowConfirmView(Lang.get("MapTownTask_Tip3"), "", "", (ret) =>
                {
                    // Both the task SID and the town SID are sent; the panel is rebuilt only when
                    // the model calls back.
                    MapTownTaskModel.Inst.AbandonTownTask(mSelectItemData.SID, data.TownSid, () =>
                    {
                        RefreshPanelS();
                    });
                });
            });
            #endregion
            // Elastic lets the list overshoot at its ends and spring back.
            mScrollRect.movementType = ScrollRect.MovementType.Elastic;
        }
        /// <summary>
        /// Reads global config entry 53, splits its value on '+', and stores each part as a long in
        /// mSpecialAddAward; for example a value "11+22" gives [11, 22].
        /// </summary>
        private void GetSpecialAward()
        {
            mSpecialAddAward = new List<long>();
            string str = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(53).value;
            string[] awards = str.Split('+');
            for (int j = 0; j < awards.Length; j++)
            {
                mSpecialAddAward.Add(StringUtils.Str2Long(awards[j]));
            }
        }
        /// <summary>
        /// Only calls the base; the panel is not refreshed on enable.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
        }

        /// <summary>
        /// Sets elastic scrolling again; OnDestroy also removes it as a timer callback.
        /// </summary>
        private void EnableElastic()
        {
            mScrollRect.movementType = ScrollRect.MovementType.Elastic;
        }


        /// <summary>
        /// Global CloseTaskView handler; its arguments are ignored.
        /// </summary>
        private void OnCloseEvent(params object[] _Args)
        {
            OnCloseClick();
        }
        /// <summary>
        /// 关闭按钮的相应函数
        /// </summary>
        private void OnCloseClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.TaskSystemWindow);
        }
        /// <summary>
        /// 获取页签名
        /// </summary>
        /// <returns></returns>
        private List<string> GetTagNameList()
        {
            // One empty name per shown type, so the name list has the same length and order as the
            // icon lists.
            List<string> _Name = new List<string>();
            for (int i = 0; i < mAllShowTaskTypes.Count; i++)
            {
                _Name.Add("");
            }
            return _Name;
        }

        private void RefreshTapButton(params object[] args)
        {
            // Rebuilds the three parallel lists from scratch. Main line and active are always
            // present, and each entry adds its type and both icon names at the same position.
            mAllShowTaskTypes.Clear();
            _tagNorIconList.Clear();
            _tagSelectIconList.Clear();
            mAllShowTaskTypes.Add(TaskType.MainTask);
            _tagNorIconList.Add("MainTask");
            _tagSelectIconList.Add("UnMainTask");
            mAllShowTaskTypes.Add(TaskType.ActiveTask);
            _tagNorIconList.Add("ActiveTask");
            _tagSelectIconList.Add("UnActiveTask");
            #region --获取当前显示的任务类型--
            // The city tab exists only while the town task model holds at least one task, so index
            // 2 can vanish between refreshes.
            if (MapTownTaskModel.Inst.GetTaskList().Count > 0)
            {
                mAllShowTaskTypes.Add(TaskType.City);
                _tagNorIconList.Add("City");
                _tagSelectIconList.Add("UnCity");
            }
            #endregion
            #region --页签处理--
            //筛选最新显示的页签
            int old = mAllShowTaskTypes.FindIndex(type => type == mSelectType);
            //找不到或者第一次开启，设置选中的页签为第0个
            if (old < 0) old = 0;
            // The callback settings are assigned before InitData, so the tag manager already holds
            // them when it builds the tabs.
            mPageTagManager.needInitCallBack = true;
            mPageTagManager.IconAtlasPath = "Atlas/NewTagIcon/NewTagIconAtlas_RGB";
            mPageTagManager.OnInitTagCallback = onTagInit;
            mPageTagManager.IconAtlasMatPath = "Atlas/NewTagIcon/NewTagIconMat";
            // Builds the strip with empty names, the two icon lists, OnTagChang as the change
            // handler and old as the selected index; the positional arguments must keep this
            // order.
            mPageTagManager.InitData(
            GetTagNameList(),      //tag页页签name
               _tagSelectIconList,                  //选中icon图标
               _tagNorIconList,
               OnTagChang,
            null,
                new Vector2(2.5f, -107f), old, false, //初始位置
                "Atlas/NewTagIcon/NewTagIconAtlas_RGB", //图集地址
                null);//材质球路径);
            #endregion
        }
        /// <summary>
        /// Per-tab setup: shows a red point only on tabs whose type the model reports as open, and
        /// initializes it for that type.
        /// </summary>
        private void onTagInit(int index, GameObject obj)
        {
            TaskType type = mAllShowTaskTypes[index];
            bool isOpen = TaskSystemModel.Inst.CheckTaskSystemIsOpenByTaskType(type);
            RedPointPref redpoint = UIUtils.GetChild<RedPointPref>(obj, "RedPointPref");

            if (isOpen)
            {
                redpoint.gameObject.SetActive(true);
                redpoint.InitTaskTip(type);
            }
            else
            {
                redpoint.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Tab change handler: sets mSelectType from the tab index and rejects closed types.
        /// Otherwise it resets the selection to the first task and rebuilds the panel.
        /// </summary>
        private void OnTagChang(int index, GameObject newobj, GameObject old)
        {
            mSelectType = mAllShowTaskTypes[index];
            bool isOpen = TaskSystemModel.Inst.CheckTaskSystemIsOpenByTaskType(mSelectType);

            // A closed tab is never selected. The second call, with true, lets the model react to
            // the closed type. Focus then goes back to the last tab that worked. On first open
            // oldIndex is still -1, so that index goes straight to mPageTagManager.
            if (!isOpen)
            {
                TaskSystemModel.Inst.CheckTaskSystemIsOpenByTaskType(mSelectType, true);

                lastTypeIsOpen = false;
                mPageTagManager.TagClick(oldIndex);
                return;
            }
            // Reached when the reported tab is the last one shown while the previous attempt was a
            // rejected closed tab; the panel for that tab is kept unchanged, including the
            // selected task.
            if (oldIndex == index && lastTypeIsOpen == false)
            {
                return;
            }
            // A new tab starts on its first task; RefreshTaskPanel also clamps mIndex.
            mIndex = 0;
            RefreshPanelS();
            // oldIndex is updated only after a successful refresh, so a rejected tab never becomes
            // the fallback.
            oldIndex = index;
            lastTypeIsOpen = true;
        }
        /// <summary>
        /// 通过任务类型，得到需要图标类型
        /// </summary>
        /// <returns></returns>
        private TagIconType GetTagIcon(TaskType _TaskType)
        {
            // The main-task icon is the default for any type not matched below.
            TagIconType iconType = TagIconType.MainTask;
            switch (_TaskType)
            {
                case TaskType.ActiveTask:
                    iconType = TagIconType.ActivityTask;
                    break;
                case TaskType.City:
                    iconType = TagIconType.City;
                    break;
            }
            return iconType;
        }
        /// <summary>
        /// Timer callback for the active tab: writes the seconds returned by
        /// TimeUtils.GetSecondsToSpecDay for these arguments into mRefreshTime as h:m:s text. Only
        /// SwitchActiveTaskPanel registers it.
        /// </summary>
        private void ActiveTaskRefrshTimer()
        {
            int seconds = TimeUtils.GetSecondsToSpecDay(0, 0, 1);
            mRefreshTime.text = Lang.get("Task_RefreTime", TimeUtils.ConvertSecondSTo_h_m_s(seconds));
        }
        /// <summary>
        /// Rebuilds the current tab. Main line drops claimed tasks and moves the highest sort ID
        /// first. Active keeps claimed tasks, asks the model to add before-step tasks and rebuilds
        /// the boxes. City drops claimed tasks without reordering. It also runs after a reward
        /// claim or an abandon.
        /// </summary>
        private void RefreshPanelS()
        {
            switch (mSelectType) //选择什么
            {
                case TaskType.MainTask: //主线任务
                    {

                        SwitchToMainTaskPanel();
                        RefreshTaskPanel(true, true);
                    }
                    break;
                case TaskType.ActiveTask: //活跃
                    {
                        SwitchActiveTaskPanel();
                        RefreshTaskPanel(false, false, true);
                        RefreshActiveBoxList();
                    }
                    break;
                case TaskType.City: //皇榜任务
                    SwitchHuangBangTaskPanel();
                    RefreshTaskPanel(true, false);
                    break;
            }
        }
        /// <summary>
        /// Fills the active bar with a total and a current amount; the label shows only the current
        /// value, e.g. 60 for 60 out of 100.
        /// </summary>
        private void RefreshProgress(float _TotalValue, float _CurrentValue)
        {
            mIntegralProgress.TotalBytes = _TotalValue;
            mIntegralProgress.LoadedBytes = _CurrentValue;
            mInteralNum.text = _CurrentValue.ToString();
        }
        /// <summary>
        /// Fetches the sorted list for mSelectType, filters and reorders it as asked, and selects
        /// the entry at mIndex. It then fills the main-line node, starts the scroll list build and
        /// redraws rewards and buttons. The flags choose the steps: drop claimed tasks, main-line
        /// reorder (also passed to the model), add before-step tasks (model only), and daily sort.
        /// </summary>
        private void RefreshTaskPanel(bool _IsClearFinishAndGetAwardTask, bool _IsMainSort, bool _IsAddBeforeStepTask = false, bool _IsDailyTask = false)
        {
            List<TaskItemData> _ShowItemData = TaskSystemModel.Inst.GetTypeSortedTaskList(mSelectType, _IsMainSort, _IsAddBeforeStepTask);
            //按需求做的任务排序
            if (_IsClearFinishAndGetAwardTask)
            {
                _ShowItemData = ClearFinishAndGetAwardTask(_ShowItemData);
            }
            if (_IsMainSort)
            {
                _ShowItemData = TaksItemMainLineSort(_ShowItemData);
            }
            if (_IsDailyTask)
            {
                _ShowItemData = SortDailyTask(_ShowItemData);
            }
            // Clamps a stale selection: mIndex 5 with 3 tasks becomes 0. With an empty list,
            // mSelectItemData keeps its previous value.
            mIndex = _ShowItemData.Count <= mIndex ? 0 : mIndex;
            if (_ShowItemData.Count > 0)
            {
                mSelectItemData = _ShowItemData[mIndex];
            }
            //是主线任务
            if (mSelectType == TaskType.MainTask && _ShowItemData.Count > 0)
            {
                TaskItem mainLineTask = mMainLineShowNode.GetComponent<TaskItem>();
                mainLineTask.InitData(_ShowItemData[0]);
                var aorButton = mainLineTask.GetComponent<AorButton>();
                // Listeners are removed before adding, so repeated refreshes do not stack handlers
                // on the reused node.
                aorButton.onClick.RemoveAllListeners();
                aorButton.onClick.AddListener(() =>
                {
                    // Clicking the main-line node selects index 0, resets every scroll cell to the
                    // normal sprites, highlights the node and redraws the right panel.
                    GameAudioManager.Inst.PlayAudioByID(103);
                    mIndex = 0;
                    mSelectItemData = mainLineTask.mItemData;
                    for (int i = 0; i < mMyScrollList.Items.Count; i++)
                    {
                        if (mMyScrollList.Items[i] != null)
                        {
                            mMyScrollList.Items[i].transform.Find("BG").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "btn_page_city_01"); //普通
                            mMyScrollList.Items[i].transform.Find("tittleBG").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "banner_title_01");
                           
                            mMyScrollList.Items[i].transform.Find("Icon").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "bg_show_01");
                        }
                    }
                    mainLineTask.transform.Find("BG").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "btn_page_city_02");
                    mainLineTask.transform.Find("tittleBG").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "banner_title_02");
                   
                    mainLineTask.transform.Find("Icon").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "bg_show_02");

                    RefreshAwardContent();
                });
                // Highlights the node only when the selection is index 0; sprites ending in _02
                // give the selected look and _01 the normal one.
                if (mIndex == 0)
                {
                    mainLineTask.transform.Find("BG").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "btn_page_city_02");
                    mainLineTask.transform.Find("tittleBG").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "banner_title_02");

                    mainLineTask.transform.Find("Icon").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "bg_show_02");
                }
                else
                {
                    mainLineTask.transform.Find("BG").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "btn_page_city_01");
                    mainLineTask.transform.Find("tittleBG").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "banner_title_01");
                    
                    mainLineTask.transform.Find("Icon").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "bg_show_01");
                }
            }
            // The scroll list gets one cell fewer on the main tab because entry 0 sits in the
            // main-line node; 4 main tasks give 3 cells showing entries 1 to 3.
            int updataCount = mSelectType == TaskType.MainTask ? _ShowItemData.Count - 1 : _ShowItemData.Count;
            // City cells are taller, 132 against 108, with the same width.
            this.mMyScrollList.Grid.cellSize = (mSelectType == TaskType.City ? new Vector2(533, 132) : new Vector2(533, 108));
            // Stopping by name before starting means only the latest refresh builds the list when
            // several happen before the next frame.
            StopCoroutine("StartUpdateMyScrollList");
            StartCoroutine("StartUpdateMyScrollList", new object[] { _ShowItemData, updataCount });
            // Redraws rewards and buttons for mSelectItemData at once, without waiting for the
            // list.
            RefreshAwardContent();
            // RefreshAwardContent above used the previous mSelectItemData, which an empty list
            // does not reset; clearing both containers removes those rewards.
            if (_ShowItemData.Count == 0)
            {
                ClearChildren(mAwardResourceContent);
                ClearChildren(mAwardItemContent);
            }
            // Scrolls the list back to the top.
            mScrollRect.verticalNormalizedPosition = 1;
        }
        //列表协程
        private IEnumerator StartUpdateMyScrollList(object[] _PassData)
        {
            // Waits one frame, so the list is filled on the frame after the refresh that started
            // it.
            yield return null;
            // Unpacks the list and cell count in the order RefreshTaskPanel packed them.
            List<TaskItemData> showItemData = (List<TaskItemData>)_PassData[0];
            int _Count = (int)_PassData[1];

            // The callback runs for each cell the scroll list binds, with the cell transform and
            // its index. Cells are set up from data each time, so the highlight is recomputed from
            // mIndex rather than kept on the cell.
            mMyScrollList.StartUpdataDragInfo(_Count, (_Transform, _Index) =>
             {
                 TaskItem ItemScript = _Transform.GetComponent<TaskItem>();
                 // Converts the cell index to a list index, skipping entry 0 on the main tab.
                 int tempIndex = mSelectType == TaskType.MainTask ? _Index + 1 : _Index;
                 ItemScript.InitData(showItemData[tempIndex]);

                 var aorButton = _Transform.GetComponent<AorButton>();
                 // Old listeners are cleared because the same cell transform may be bound again.
                 aorButton.onClick.RemoveAllListeners();
                 aorButton.onClick.AddListener(() =>
                 {
                     GameAudioManager.Inst.PlayAudioByID(103);
                     // Stores the full-list index, so after a refresh the same position stays
                     // selected if it still exists.
                     mIndex = tempIndex;
                     mSelectItemData = ItemScript.mItemData;
                     // Highlights only the clicked cell by comparing transforms, and sets the
                     // main-line node back to normal.
                     for (int i = 0; i < mMyScrollList.Items.Count; i++)
                     {
                         if (mMyScrollList.Items[i] != null)
                         {
                             mMyScrollList.Items[i].transform.Find("BG").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", _Transform == mMyScrollList.Items[i].transform ? "btn_page_city_02" : "btn_page_city_01"); //普通
                             mMyScrollList.Items[i].transform.Find("tittleBG").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", _Transform == mMyScrollList.Items[i].transform ? "banner_title_02" : "banner_title_01");
                             
                             mMyScrollList.Items[i].transform.Find("Icon").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", _Transform == mMyScrollList.Items[i].transform ? "bg_show_02" : "bg_show_01"); //选中
                         }
                     }
                     mMainLineShowNode.transform.Find("BG").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "btn_page_city_01");
                     mMainLineShowNode.transform.Find("tittleBG").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "banner_title_01");
                     
                     mMainLineShowNode.transform.Find("Icon").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "bg_show_01");

                     RefreshAwardContent();
                 });
                 // Only the cell for the selected entry gets the _02 sprites.
                 if (tempIndex == mIndex)
                 {
                     _Transform.Find("BG").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "btn_page_city_02");
                     _Transform.Find("tittleBG").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "banner_title_02");
                    
                     _Transform.Find("Icon").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "bg_show_02"); //选中
                 }
                 else
                 {
                     _Transform.Find("BG").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "btn_page_city_01");
                     _Transform.Find("tittleBG").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "banner_title_01");
                    
                     _Transform.Find("Icon").GetComponent<AorImage>().LoadImage("Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB", "bg_show_01");
                 }
             }, "TSUprefabs/TaskWindow/TaskWindow_ItemPref", 0, null, null, true);

            yield break;
        }
        /// <summary>
        /// 主线排序:没有做的任务里，步骤最高的在最上面
        /// </summary>
        /// <param name="_SortTaskItemData"></param>
        /// <returns></returns>
        private List<TaskItemData> TaksItemMainLineSort(List<TaskItemData> _SortTaskItemData)
        {
            // Empty input is returned as it is.
            if (_SortTaskItemData.Count == 0)
            {
                return _SortTaskItemData;
            }
            List<TaskItemData> _NowSortedTaskList = new List<TaskItemData>();
            // Finds the entry with the largest TaskSortID; the strict comparison keeps the first
            // one on ties. Sort IDs [3, 7, 5] give [7, 3, 5], and the rest keep their order.
            TaskItemData HighestTaskItemData = _SortTaskItemData[0];
            for (int i = 1; i < _SortTaskItemData.Count; i++)
            {
                if (HighestTaskItemData.BaseData.TaskSortID < _SortTaskItemData[i].BaseData.TaskSortID)
                {
                    HighestTaskItemData = _SortTaskItemData[i];
                }
            }
            _NowSortedTaskList.Add(HighestTaskItemData);
            // Copies every other entry in its original order, comparing by reference.
            for (int i = 0; i < _SortTaskItemData.Count; i++)
            {
                if (_SortTaskItemData[i] != HighestTaskItemData)
                {
                    _NowSortedTaskList.Add(_SortTaskItemData[i]);
                }
            }
            return _NowSortedTaskList;
        }
        /// <summary>
        /// 右侧的奖励内容显示，刷新。
        /// </summary>
        private void RefreshAwardContent()
        {
            // Nothing is shown before a task has been selected, and the buttons are left unchanged
            // as well.
            if (mSelectItemData == null)
            {
                return;
            }
            // Removes the previous task's reward cells before adding new ones.
            ClearChildren(mAwardResourceContent);
            ClearChildren(mAwardItemContent);
            // Rewards come from the task's base reward data, parsed by the model and turned into
            // item data by the bag manager.
            long[][] rewardArr = TaskSystemModel.Inst.ParseAwardData(mSelectItemData.BaseData.rewardArr);
            List<ItemData> showItemData = BagManager.Inst.GetItemListForConfig(rewardArr, 1);
            for (int i = 0; i < showItemData.Count; i++)
            {
                // Copy of the loop variable for the load callback, which may run after the loop
                // has moved on; a for loop variable is shared by all closures.
                int tempIndex = i;
                ItemPref.LoadPref((_ItemPref) =>
                {
                    ItemPref awardItemScript = _ItemPref.GetComponent<ItemPref>();
                    awardItemScript.SetData(showItemData[tempIndex], true, true);
                    awardItemScript.ShowName(true);
                }, mAwardItemContent, ItemPref.ItemPrefType.prop);
            }
            // The buttons depend on the same mSelectItemData, so they are refreshed together with
            // the rewards.
            RefreshBtn();
        }
        /// <summary>
        /// Sets the go-to button's label, gray state and single click action from
        /// mSelectItemData.State, and shows the give-up button only for unfinished city tasks. Only
        /// RefreshAwardContent calls it, after its null check.
        /// </summary>
        private void RefreshBtn()
        {
            // Old listeners are cleared first, so a claimed task leaves the button with no action.
            mGoToBtn.onClick.RemoveAllListeners(); //移除按钮的监听事件

            // Hidden by default; only the unfinished city case turns it on.
            mGiveUpBtn.gameObject.SetActive(false);
            switch (mSelectItemData.State)
            {
                case TaskState.FinishButNotAward: //做完可以领取
                    {
                        mGoToBtn.SetGrayWithInteractable(false);
                        mGotoBtnWriting.text = Lang.get("Task_Get");
                        mGoToBtn.onClick.AddListener(() =>
                        {
                            // City rewards need the town SID, and other types send 0; the as-cast
                            // relies on city tasks being TownTaskData.
                            long _sid = mSelectItemData.TaskType == TaskType.City ? (mSelectItemData as TownTaskData).TownSid : 0;
                            if(mSelectItemData.TaskType == TaskType.City)
                            {
                                // City tasks are marked claimed locally before the request is
                                // sent, so ClearFinishAndGetAwardTask drops them on the next
                                // refresh.
                                mSelectItemData.State = TaskState.FinishAndGetAward;
                            }
                            // When the server returns the reward array, it is parsed, shown in the
                            // award window, and the panel is rebuilt.
                            GameNetBase.getNet<TaskSystemNet>().OnGetReward((int)mSelectItemData.SID, _sid, (_ReturnAward) =>
                            {
                                GameAudioManager.Inst.PlayAudioByID(31);
                                ErlArray rewardArr = _ReturnAward as ErlArray;
                                List<AwardData> lstAward = PlayerModel.Inst.ParseAward(rewardArr, 2);
                                GetAwardManager.Instance.ShowGetAwardWindow(lstAward);
                                RefreshPanelS();
                            });//发送获取当前任务奖励的协议包
                        });
                    }
                    break;
                case TaskState.UnFinish: //没做（前往）
                    {
                        mGoToBtn.SetGrayWithInteractable(false);
                        mGotoBtnWriting.text = Lang.get("Task_GoTo");

                        if (mSelectType == TaskType.City)
                        {
                            mGiveUpBtn.gameObject.SetActive(true);
                        }

                        mGoToBtn.onClick.AddListener(() =>
                        {
                            // The task's own go-to action runs, then this window closes.
                            mSelectItemData.TaskGoTo();
                            ShowWindowManager.Instance.CloseUI(Def.eWindowType.TaskSystemWindow);
                        });
                    }
                    break;
                case TaskState.FinishAndGetAward: //领取完了
                    {
                        // Only the claimed state passes true, and it adds no click action.
                        mGoToBtn.SetGrayWithInteractable(true);
                        mGotoBtnWriting.text = Lang.get("Task_HasGet");
                    }
                    break;
            }
        }
        /// <summary>
        /// 页面切换到主线的时候界面上的基本显示
        /// </summary>
        private void SwitchToMainTaskPanel()
        {
            // Every panel switch removes the countdown timer, so it runs only while the active tab
            // is shown.
            TimerManager.RemoveTimer(this.ActiveTaskRefrshTimer);
            mActiveShowNode.SetActive(false);
            mMainLineShowNode.SetActive(true);
            text_TaskTitle.gameObject.SetActive(false);
            txt_Title.text = Lang.get("TaskSystemWindow_1");
        }
        /// <summary>
        /// 页面切换到活跃的时候界面上的基本显示
        /// </summary>
        private void SwitchActiveTaskPanel()
        {
            // Removing before adding keeps a single registration when the active tab is refreshed
            // again; the direct call fills the text without waiting for the first tick.
            TimerManager.RemoveTimer(this.ActiveTaskRefrshTimer);
            ActiveTaskRefrshTimer();
            TimerManager.AddTimer(1, this.ActiveTaskRefrshTimer);
            mActiveShowNode.SetActive(true);
            mMainLineShowNode.SetActive(false);
            text_TaskTitle.gameObject.SetActive(false);
            txt_Title.text = Lang.get("TaskSystemWindow_2");
        }
        /// <summary>
        /// 刷新右侧活跃界面的宝箱显示。
        /// </summary>
        private void RefreshActiveBoxList()
        {
            // Boxes are rebuilt from the prefab on every refresh.
            ClearChildren(mAwardBoxContent);
            var _AwardBoxDatas = TaskSystemModel.Inst.CurrentAwardBoxData;
            int _CurIntegral = TaskSystemModel.Inst.GetCurrentIntegral();
            // The bar's maximum is the box data's AllValue and its value is the current integral.
            RefreshProgress(_AwardBoxDatas.AllValue, _CurIntegral);
            mCurrentIntergral.text = Lang.get("Task_CurrentIntegral", _CurIntegral);
            // One box per entry in IntegralArr, numbered from 1; three entries give boxes 1, 2 and
            // 3, each also given this window's transform.
            for (int i = 0; i < _AwardBoxDatas.IntegralArr.Length; i++)
            {
                GameObject _BoxItemPref = UIUtils.AddChild(mAwardBoxItemPref, mAwardBoxContent);
                TaskAwardBoxItem _AwardBoxItemScript = _BoxItemPref.GetComponent<TaskAwardBoxItem>();
                _AwardBoxItemScript.InitData(i + 1, this.transform);
            }
        }
        /// <summary>
        /// 页面切换到皇榜挑战的时候界面上的基本显示
        /// </summary>
        private void SwitchHuangBangTaskPanel()
        {
            // Stops the countdown, hides both the active and main-line nodes, and shows the city
            // title with today's count against the maximum.
            TimerManager.RemoveTimer(this.ActiveTaskRefrshTimer);
            mActiveShowNode.SetActive(false);
            mMainLineShowNode.SetActive(false);
            text_TaskTitle.gameObject.SetActive(true);
            text_TaskTitle.text = Lang.get("Map_TownTask_Tip2", MapTownTaskModel.Inst.TodayGetTaskNum(), MapTownTaskModel.Inst.MaxCanGetCount);
            txt_Title.text = Lang.get("MapTownTaskWindow_TagName2");
        }
        /// <summary>
        /// 去掉已完成且已领取奖励的任务。
        /// </summary>
        /// <param name="_SourceData"></param>
        /// <returns></returns>
        private List<TaskItemData> ClearFinishAndGetAwardTask(List<TaskItemData> _SourceData)
        {
            // Builds a new list in the same order; the input list is not changed.
            List<TaskItemData> _ResultData = new List<TaskItemData>();
            for (int i = 0; i < _SourceData.Count; i++)
            {
                if (_SourceData[i].State != TaskState.FinishAndGetAward)
                {
                    _ResultData.Add(_SourceData[i]);
                }
            }
            return _ResultData;
        }
        /// <summary>
        /// Sorts the list in place with DailyTaskSortComparer and returns the same list.
        /// </summary>
        private List<TaskItemData> SortDailyTask(List<TaskItemData> _SourceData)
        {
            _SourceData.Sort(this.DailyTaskSortComparer);
            return _SourceData;
        }
        /// <summary>
        /// 日常排序算法
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        private int DailyTaskSortComparer(TaskItemData a, TaskItemData b)
        {
            // Non-random tasks come before random ones. Within the same kind, higher SortId comes
            // first, then tasks where IsInOfflinne is true, then lower TaskSortID; otherwise the
            // result is 0. Example: SortId 2 against 1 puts a first (-1).
            int _Result = 0;
            if (a.BaseData.IsRandomTask == b.BaseData.IsRandomTask)
            {
                if (a.SortId > b.SortId)
                {
                    _Result = -1;
                }
                else if (a.SortId < b.SortId)
                {
                    _Result = 1;
                }
                else if (a.IsInOfflinne() && !b.IsInOfflinne())
                {
                    _Result = -1;
                }
                else if (!a.IsInOfflinne() && b.IsInOfflinne())
                {
                    _Result = 1;
                }
                else if (a.BaseData.TaskSortID > b.BaseData.TaskSortID)
                {
                    _Result = 1;
                }
                else if (a.BaseData.TaskSortID < b.BaseData.TaskSortID)
                {
                    _Result = -1;
                }
            }
            else if (a.BaseData.IsRandomTask == true)
            {
                // a is random and b is not, so a goes after b.
                _Result = 1;
            }
            else
            {
                _Result = -1;
            }
            return _Result;
        }
        /// <summary>
        /// 清除指定transform底下的所有子节点。
        /// </summary>
        /// <param name="_Parent"></param>
        private void ClearChildren(Transform _Parent)
        {
            for (int i = 0; i < _Parent.childCount; i++)
            {
                UnityEngine.Object.Destroy(_Parent.GetChild(i).gameObject);
            }
        }
        #endregion
        /// <summary>
        /// Removes both timers, the pending list coroutine and both global event handlers
        /// registered in OnStart, so nothing calls back into the destroyed window.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            TimerManager.RemoveTimer(this.ActiveTaskRefrshTimer);
            StopCoroutine("StartUpdateMyScrollList");
            TimerManager.RemoveTimer(EnableElastic);

            AppMain.Instance.GlobalEvent.RemoveEvent(TaskChangeEvent.RefreshView, RefreshTapButton);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.CloseTaskView, OnCloseEvent);
        }
    }
}
