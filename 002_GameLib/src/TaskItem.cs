/*
 * Displays one row of a task list and holds the per-task data behind it. TaskItem caches its child
 * widgets in OnAwake, and InitData then fills them from a TaskItemData: title, a city-task header,
 * description, points, progress text, state hints, and either the plain progress text or an
 * offline countdown with a speed-up button. TaskItemData finds its config row through the Step
 * setter, which sets ConfigSID, and the lazily cached BaseData property.
 * RefreshTaskProgressAndState reads that row's condition array and various game models to set
 * current and maximum progress and to move State between UnFinish and FinishButNotAward. Step must
 * be assigned before BaseData, Progress, the refresh or TaskGoTo are used; the offline countdown
 * runs on a timer that is removed when it ends or the view is destroyed.
 */
using UnityEngine.UI;
using UnityEngine;
using HonorFore.GUI.AorUI.Components;
using UnityEngine.EventSystems;
using HonorFore.App;
using HonorCore.Misc;
using UnityEngine.Events;


namespace GameLib
{
    //------------------------------------------
    // 任务Item View  
    //------------------------------------------ 
    public class TaskItem : MonoSwitch
    {
        // 组件  
        private AorImage mIcon;
        private AorImage mIconBG;
        /// <summary>
        /// Filled only for City tasks; the tittleBG root that holds it is hidden for every other
        /// task type.
        /// </summary>
        private AorText text_taskResourceTitle;
        private Text mTitle;
        private Text mDescription;
        private Text mIntegral;  // 积分 

        private Text mTaskProgress;
        /// <summary>
        /// The data last passed to InitData. The speed-up click handler and OnTimer read this field
        /// when they run, not when they were registered, so a later InitData changes which task
        /// they act on.
        /// </summary>
        public TaskItemData mItemData;

        /// <summary>
        /// One button that InitData reuses on every call; RefreshOfflineShow clears its listeners
        /// before adding any, so repeated InitData calls never stack click handlers.
        /// </summary>
        private AorButton mStartOrSpeedBtn;
        private Text mStartOrSpeedUPWriting;
        /// <summary>
        /// Speed-up cost, redrawn on every timer tick and coloured by whether the player can
        /// currently afford it.
        /// </summary>
        private Text mSpeedUpCostIngotNum;

        private GameObject mCountDownNode;
        private Text mCountDownWriting;
        /// <summary>
        /// Driven through LoadedBytes on a 0 to 100 scale; OnTimer sets the percentage of the
        /// offline time that has elapsed.
        /// </summary>
        private ProgressBarHandler mCountDownProgress;

        private GameObject mHasFinishHint;
        /// <summary>
        /// Bound to the child named HasGetAward; RefreshStateHint shows it while the task is
        /// finished but its award is not yet taken.
        /// </summary>
        private GameObject mCanGetAwardHint;
        private Transform mTaskResourceRoot;    // 任务资源标题节点 

        // UI初始化 
        public override void OnAwake()
        {
            // Base setup runs first, before any child lookups.
            base.OnAwake();

            // All paths are relative to this row. If a child is missing, Find returns null and the
            // chained call throws, so the prefab hierarchy must keep these names.
            mIcon = transform.Find("Icon/InnerIcon").GetComponent<AorImage>();
            mIconBG = transform.Find("Icon").GetComponent<AorImage>();
            mTitle = transform.Find("Title/Writing").GetComponent<Text>();
            // Root of the city-task header; InitData toggles it per task type.
            mTaskResourceRoot = transform.Find("tittleBG");
            text_taskResourceTitle = transform.Find("tittleBG/text_taskResourceTitle").GetComponent<AorText>();
            mHasFinishHint = transform.Find("HasFinishHint").gameObject;
            mCanGetAwardHint = transform.Find("HasGetAward").gameObject;

            mDescription = transform.Find("Description").GetComponent<Text>();
            mIntegral = transform.Find("Integral").GetComponent<Text>();
            // The progress text sits under the title text; it is hidden while an offline countdown
            // runs.
            mTaskProgress = transform.Find("Title/Writing/TaskProgress").GetComponent<Text>();

            mStartOrSpeedBtn = transform.Find("StartOrSpeedUpBtn").GetComponent<AorButton>();
            mStartOrSpeedUPWriting = mStartOrSpeedBtn.transform.Find("Writing").GetComponent<Text>();
            mSpeedUpCostIngotNum = mStartOrSpeedBtn.transform.Find("UpDescription/Writing").GetComponent<Text>();
            mCountDownNode = transform.Find("CountDown").gameObject;

            mCountDownWriting = mCountDownNode.transform.Find("CountDownWriting").GetComponent<Text>();
            mCountDownProgress = mCountDownNode.transform.Find("ProgressBar").GetComponent<ProgressBarHandler>();
            // The bar starts empty until the first OnTimer call sets a real percentage.
            mCountDownProgress.LoadedBytes = 0;

            // The row's own Image is enabled when one exists; a row without an Image is left as it
            // is.
            Image img = transform.GetComponent<Image>();

            if (null != img)
            {
                img.enabled = true;
            }

        }

        /// <summary>
        /// Must run after OnAwake, because it writes to the cached widgets. BaseData must be
        /// non-null, which means Step has already resolved a config row. The data's State should be
        /// current before this call, because the progress text and hints read it.
        /// </summary>
        public void InitData(TaskItemData _TaskItemData)    // 初始化数据
        {
            mItemData = _TaskItemData;
            mTitle.text = _TaskItemData.BaseData.TaskName;


            // City tasks are cast to TownTaskData. The cast yields null for any other subclass,
            // and the next lines dereference it, so every City task must be a TownTaskData.
            if (_TaskItemData.TaskType == TaskType.City)
            {
                mTaskResourceRoot.gameObject.SetActive(true);
                TownTaskData townTaskData = _TaskItemData as TownTaskData;
                // The town scope enum is cast to int to build a language key; a scope value of 2,
                // for example, looks up "Map_Town_Type_2".
                string town = Lang.get("Map_Town_Type_" + (int) townTaskData.TownData.TownScopeType);
                // The header text gets three arguments in order: the town config name, the town
                // level, and the scope text looked up above.
                text_taskResourceTitle.text = Lang.get("Map_TownTask_Tip1", townTaskData.TownData.config.name, townTaskData.TownData.Lv, town);
            }
            else
            {
                mTaskResourceRoot.gameObject.SetActive(false);
            }

            mDescription.text = _TaskItemData.BaseData.TaskDescription;


            // The Progress property already picks between finished text and current/max, so here
            // it is only wrapped in parentheses.
            mTaskProgress.text = string.Format("({0})", _TaskItemData.Progress);
            // Points appear only for ActiveTask tasks. Other tasks set an empty string, so a
            // reused row never keeps an old task's points.
            mIntegral.text = (mItemData.TaskType == TaskType.ActiveTask) ? (Lang.get("Task_Integral", mItemData.BaseData.taskIntegral)) : "";

            // The offline display is set up first and the state hints after it; neither depends on
            // the other's output.
            RefreshOfflineShow();
            RefreshStateHint();
        }

        private void RefreshStateHint()
        {
            // State holds one value at a time, so these two hints are never shown together;
            // UnFinish hides both.
            mHasFinishHint.SetActive(mItemData.State == TaskState.FinishAndGetAward);
            mCanGetAwardHint.SetActive(mItemData.State == TaskState.FinishButNotAward);
        }

        private void RefreshOfflineShow()
        {
            // Without an active offline countdown the progress text is shown and the speed-up
            // button is hidden; the description keeps whatever state it already has.
            if (mItemData.IsInOfflinne())
            {
                // StartOfflineCountDown runs OnTimer at once, so the countdown text and cost are
                // drawn before the first timer tick.
                StartOfflineCountDown();
                mTaskProgress.gameObject.SetActive(false);
                mStartOrSpeedBtn.gameObject.SetActive(true);
                mStartOrSpeedUPWriting.text = Lang.get("Task_Speed");

                // Listeners are removed before adding, so each InitData on an offline task leaves
                // exactly one speed-up handler.
                mStartOrSpeedBtn.onClick.RemoveAllListeners();
                mStartOrSpeedBtn.onClick.AddListener(() =>
                {
                    // Remaining seconds and cost are recomputed at click time rather than taken
                    // from the last tick, so the price checked matches the moment of the click.
                    int restSec = mItemData.EndTimeStamp - HonorCore.Time.TimeKit.GetSecondTime();
                    int costIngotNum = GameUtils.GetTimeAndResChangeRmb(restSec);
                    // Stops with no request when the player lacks the Res_Rmb amount; this uses
                    // the two-argument form of CheckCoinEnough, while OnTimer passes false as a
                    // third argument.
                    if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, costIngotNum))
                    {
                        return;
                    }

                    // The speed-up request is keyed by SID cast to int; all the local changes
                    // below happen in the callback, not at click time.
                    GameNetBase.getNet<TaskSystemNet>().OnSpeedUpOfflineTask((int)mItemData.SID, new HonorCore.Misc.CallBack(() =>
                    {
                        // Deducts the cost captured at click time, which can differ from the
                        // amount OnTimer shows later.
                        PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, costIngotNum);
                        // Setting the end stamp 100 seconds in the past makes IsInOfflinne false,
                        // and the OfflineTask case of RefreshTaskProgressAndState sees a non-zero
                        // stamp that is not after now, so the task counts as finishable.
                        mItemData.EndTimeStamp = HonorCore.Time.TimeKit.GetSecondTime() - 100;
                        // Stops the timer, restores the description and dispatches
                        // RefreshTaskModel before the float message appears.
                        EndOfflineCountDown();
                        PopViewManager.Instance.ShowFloatView(mItemData.BaseData.TaskName + Lang.get("TaskGoTo_Tip6"), 0.5f, 0.0f);
                    }));
                });
            }
            else
            {
                // Without an offline countdown, the progress text comes back and the speed-up
                // button is hidden.
                mTaskProgress.gameObject.SetActive(true);
                mStartOrSpeedBtn.gameObject.SetActive(false);
                // Clearing the listeners here stops a row reused for an online task from still
                // speeding up the previous offline task.
                mStartOrSpeedBtn.onClick.RemoveAllListeners();
            }
        }

        private void StartOfflineCountDown()
        {
            // The countdown node takes the description's place while offline time remains.
            mCountDownNode.gameObject.SetActive(true);
            mDescription.gameObject.SetActive(false);
            OnTimer();
            // OnTimer is registered with a 1.0 interval. It is unregistered only by
            // EndOfflineCountDown or OnDestroy.
            HonorCore.Time.TimerManager.AddTimer(1.0f, OnTimer);
        }

        private void EndOfflineCountDown()
        {
            mCountDownNode.gameObject.SetActive(false);
            mDescription.gameObject.SetActive(true);
            HonorCore.Time.TimerManager.RemoveTimer(OnTimer);
            // Notifies global listeners that task data should be refreshed after the offline
            // period ends.
            AppMain.Instance.GlobalEvent.DispatchEvent((System.Enum)TaskChangeEvent.RefreshTaskModel);
        }

        /// <summary>
        /// Each tick recomputes remaining seconds from EndTimeStamp against the current second
        /// time, then updates the cost, bar and time text.
        /// </summary>
        private void OnTimer()
        {
            int restSec = mItemData.EndTimeStamp - HonorCore.Time.TimeKit.GetSecondTime();
            int costIngotNum = GameUtils.GetTimeAndResChangeRmb(restSec);
            // The cost is coloured purple when affordable and red otherwise, using the
            // three-argument CheckCoinEnough with false.
            mSpeedUpCostIngotNum.text = ColorTools.HandlerTextAddColor(PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, costIngotNum, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, costIngotNum.ToString());
            // When time is up, the countdown ends, but this tick still goes on to set the bar and
            // time text below.
            if (restSec <= 0)
            {
                // 结束 离线状态
                EndOfflineCountDown();
            }

            // Elapsed percentage of the config's offline duration. With OfflineCostTime 3600 and
            // restSec 900: (1 - 900/3600) * 100 = 75. With restSec 0 the bar reaches 100.
            mCountDownProgress.LoadedBytes = (1.0f - (float)restSec / (float)mItemData.BaseData.OfflineCostTime) * 100.0f;
            // Remaining seconds rendered as hours, minutes and seconds for the countdown label.
            mCountDownWriting.text = TimeUtils.ConvertSecondSTo_h_m_s(restSec);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the timer so it never calls OnTimer on a destroyed row.
            HonorCore.Time.TimerManager.RemoveTimer(OnTimer);
        }
    }

    // 每一条数据信息  
    public class TaskItemData
    {
        /// <summary>
        /// The key given to the constructor. The Step setter looks it up in TaskSystemConfig and
        /// derives ConfigSID from it.
        /// </summary>
        public long SID;    // 对应config id   ； 
        /// <summary>
        /// The config row BaseData actually loads: SID itself at step 0, otherwise an entry of that
        /// row's stepTaskArr. It stays 0 until Step resolves it.
        /// </summary>
        private long ConfigSID; // 真是对应的SID

        //  UI显示相关的 
        public TaskState State;   // 任务的状态
        public TaskState StateForServer;   // 任务的状态

        /// <summary>
        /// Server-side count used directly by most counted subtypes, and by every task once its end
        /// day has passed.
        /// </summary>
        public int ServerProgress;
        public int ServerProgress2; // 服务端同步的任务完成度，客户端计算的任务完成度可能比与服务端的高 ，但是任务完成状态是统一读服务端的，不读服务端的话
                                    // 可能会出现这种情况： 进度已经满足了但是任务状态还处于未完成的状态
        public TaskType TaskType;   // 任务的类型 
        /// <summary>
        /// Offline end time in seconds, compared with TimeKit.GetSecondTime. A value of 0 means no
        /// offline period: IsInOfflinne is false and the OfflineTask case cannot finish.
        /// </summary>
        public int EndTimeStamp;    // 结束时间， 用于离线任务

        public int SortId           // 排序ID 从小到大排列   
        {
            get
            {
                switch (State)  // 已领取 -》1   可以领取－》3  未完成-》2  
                {
                    case TaskState.UnFinish:
                        return 2;
                    case TaskState.FinishButNotAward:
                        return 3;
                    case TaskState.FinishAndGetAward:
                        return 1;
                    // Any other state gets 0, so in the ascending order it comes before even
                    // claimed tasks.
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Any state other than UnFinish shows the green finished text. UnFinish shows current and
        /// max through "Task_Progress"; for example, 3 of 5 passes the arguments (3, 5).
        /// </summary>
        public string Progress   // 跟随进度改变     
        {
            get
            {
                if (State != TaskState.UnFinish)
                {
                    return ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, Lang.get("Task_HasFinish"));
                }
                else
                {
                    return Lang.get("Task_Progress", CurrentProgressValue, MaxProgressValue);
                }
            }
        }
        /// <summary>
        /// Written only by RefreshTaskProgressAndState; it reads 0 until that first runs.
        /// </summary>
        private int currentProgressValue = 0;

        public int CurrentProgressValue
        {
            get
            {
                // The server value wins only when it is positive and the task's end day has
                // passed. For example, past the end day with ServerProgress2 = 7 this returns 7;
                // otherwise it returns the locally computed value. IsTaskEnd reads BaseData, so
                // Step must be set first.
                if (ServerProgress2 > 0 && IsTaskEnd())
                {
                    return ServerProgress2;
                }
                else
                {
                    return currentProgressValue;
                }
            }
        }

        /// <summary>
        /// Set only by RefreshTaskProgressAndState; it reads 0 before the first refresh.
        /// </summary>
        public int MaxProgressValue
        {
            get;
            private set;
        }

        /// <summary>
        /// Lazily loaded by BaseData; the Step setter clears it so the next read reloads from the
        /// new ConfigSID.
        /// </summary>
        TaskSystemConfig mBaseData = null;  // 配置数据   
        public TaskSystemConfig BaseData
        {
            get
            {
                // The config is loaded once and cached until Step is set; while ConfigSID is 0, meaning Step has
                // never set it, this returns null.
                if (null == mBaseData && ConfigSID != 0)
                {
                    mBaseData = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<TaskSystemConfig>(ConfigSID);
                }
                return mBaseData;
            }
        }

        // 记录经历了几步   赋值相当于执行  
        int mStep = 0;
        /// <summary>
        /// Assigning Step looks up SID. Step 0 uses SID itself as ConfigSID, and step n uses
        /// stepTaskArr[n - 1]; Step = 2, for example, selects stepTaskArr[1]. Unless the SID is
        /// unknown, the assigned value is kept even if no row is found.
        /// </summary>
        public int Step
        {
            get { return mStep; }
            set
            {
                mStep = value;
                // The cache is cleared before the lookup, so BaseData never returns the previous
                // step's row.
                mBaseData = null;
                if (HonorCore.Config.ConfigManager.Instance.Contains<TaskSystemConfig>(SID))
                {
                    TaskSystemConfig config = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<TaskSystemConfig>(SID);
                    if (null != config)
                    {
                        if (mStep != 0)
                        {
                            // The row's stepTaskArr must hold at least mStep entries, or this
                            // indexing throws.
                            ConfigSID = config.stepTaskArr[mStep - 1];
                        }
                        else
                        {
                            ConfigSID = SID;
                        }
                    }
                }
                else
                {
                    // An unknown SID sets Step to -1 and leaves ConfigSID unchanged. On a first
                    // assignment ConfigSID is still 0, so BaseData keeps returning null.
                    mStep = -1;
                    Debug.LogWarning("sid == " + SID + " 在配置表 TaskSystemConfig 中不存在，前后端不一致");
                }
            }
        }

        public bool IsInOfflinne()
        {
            // True only while a non-zero end stamp lies strictly in the future; at the exact end
            // second this is already false.
            return EndTimeStamp > 0 && EndTimeStamp > HonorCore.Time.TimeKit.GetSecondTime();
        }

        /// <summary>
        /// 达到领主等级要求
        /// </summary>
        public bool ReachLVRequest()
        {
            // Compares the player level with the config's Level; an equal level meets the
            // requirement.
            if (PlayerModel.Inst.Lv < BaseData.Level)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Recomputes current and max progress from BaseData.TaskCondition, where entry 0 is the
        /// subtype and later entries are its parameters. The task's day window can then override
        /// the result, and a claimed task keeps its state.
        /// </summary>
        public void RefreshTaskProgressAndState()
        {
            int[] condition = BaseData.TaskCondition;
            bool canFinish = false;
            // A subtype with no case below leaves both progress values as they were and canFinish
            // false.
            TaskSubType subType = (TaskSubType)condition[0];
            switch (subType)
            {
                case TaskSubType.AchieveLordLV:// 达到领主等级
                    currentProgressValue = PlayerModel.Inst.Lv;
                    // Example: at player level 12 with condition [subtype, 15], progress is 12/15
                    // and the task cannot finish.
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.AchieveVIPLV:// 达到VIP等级
                    currentProgressValue = PlayerModel.Inst.VipLv;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.PassDuplicate:// 通过某个副本
                    // Pass-or-not checks report progress as 0 or 1 out of 1.
                    canFinish = LevelModel.Instance.OnHasPassed(condition[1]);
                    currentProgressValue = canFinish ? 1 : 0;
                    MaxProgressValue = 1;
                    break;
                case TaskSubType.PassTypeDuplicate:// 通关类型副本xx次
                    // Counted subtypes like this one use the server count; the client only
                    // compares it with condition[1].
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.AchieveBuildingLV:// 某个建筑到达x级                       
                    BuildingItemData data = BuildingManager.Inst.GetMatchBuildingModel(condition[1]);
                    // When no building matches condition[1], the level counts as 0.
                    currentProgressValue = data == null ? 0 : data.LV;
                    MaxProgressValue = condition[2];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.AchieveBuildingFunctionLV:// 某个建筑的功能等级到达xx级                   
                    // Only the two building types below are handled. Any other value leaves
                    // progress unchanged and canFinish false.
                    switch ((BuildingSID)condition[1])
                    {
                        case BuildingSID.TechnologyAcademy:
                            currentProgressValue = TechnologyModel.Instance.GetLevel(condition[2]);
                            MaxProgressValue = condition[3];
                            canFinish = currentProgressValue >= MaxProgressValue;
                            break;
                        case BuildingSID.DefensiveWall:
                            currentProgressValue = CityDefenceModel.Instance.GetLevel(condition[2]);
                            MaxProgressValue = condition[3];
                            canFinish = currentProgressValue >= MaxProgressValue;
                            break;
                    }
                    break;
                case TaskSubType.HeroStageAchieveNum:// 拥有xx阶武将达xx个                  
                    currentProgressValue = BagManager.Inst.GetRolesBeyondByStage(condition[1]).Count;
                    MaxProgressValue = condition[2];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.HeroLVAchieveNum:// 拥有xx级武将达xx个                   
                    currentProgressValue = BagManager.Inst.GetRolesBeyondByLv(condition[1]).Count;
                    MaxProgressValue = condition[2];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.EquipStrenthAchieveNum:// 拥有xx强化度的装备达xx个 
                    currentProgressValue = BagManager.Inst.GetEquipDataBeyondByStrength(condition[1]).Count;
                    MaxProgressValue = condition[2];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.TakeCardAchieveNum:// 占卜达到xx次
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.FeteAchieveNum:// 祭祀达到xx次
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.BarrackEmployNum:// 进行x次征兵                    
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.InvalidsTreatNum:// 进行x次治疗                                      
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.OfficialAchieveLevel:
                    currentProgressValue = (int)PlayerModel.Inst.OfficialLv;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.ActiveTask:
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.OfflineTask:
                    int nowTime = HonorCore.Time.TimeKit.GetSecondTime();
                    // Offline tasks always show 0 of 1 here. They finish only by time: a non-zero
                    // EndTimeStamp that is not after the current second.
                    currentProgressValue = 0;
                    MaxProgressValue = 1;
                    canFinish = (EndTimeStamp <= nowTime) && (EndTimeStamp != 0);
                    break;
                case TaskSubType.SociatyDonateTime:
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.BarrackEmployTotalNum:
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.BarrackEmployOnceNum:
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.InvalidsTreatTotalNum:
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.InvalidsTreatOnceNum:
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.AttackMonsterSuccessCount:
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.CaptureResPointCount:
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.GrabOtherPlayerCount:
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.SociatyShopButCount:
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.SociatyDuplicateCount:
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.ResBuildingReachLVCount:    // 资源建筑达到指定等级数量
                    ResBuildingType resType = (ResBuildingType)condition[1];
                    int reachLV = condition[2];
                    // Condition layout here is [subtype, resource building type, level, target
                    // count]; the building manager supplies the count for that type and level.
                    currentProgressValue = BuildingManager.Inst.GetResBuildingReachLVCountBy(resType, reachLV);
                    MaxProgressValue = condition[3];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.InformationHeroWearNeedQualityEquipReachCount:    // 指定品质及其以上的装备多少个
                    // Condition entries 1 and 2 are passed through as the equipment criteria, and
                    // entry 3 is the target count.
                    currentProgressValue = BagManager.Inst.GetInformationEquipmentReachQualityHeroCount(condition[1], condition[2]);
                    MaxProgressValue = condition[3];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.InformationHeroWearNeedLVEquipReachCount:    // 指定强化度及其以上的装备多少个
                    currentProgressValue = BagManager.Inst.GetInformationEquipmentReachIntersifyHeroCount(condition[1], condition[2]);
                    MaxProgressValue = condition[3];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.FormationFightCapacityReachCount:    // 阵型战斗力达到指定值的阵型数量
                    currentProgressValue = FormationManager.Instance.GetReachFightCapacityFormationCount(condition[1]);
                    MaxProgressValue = condition[2];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.PassChapter:    // 通过指定章节 
                    canFinish = LevelModel.Instance.HasPassedChapterBy(condition[1]);
                    currentProgressValue = canFinish ? 1 : 0;
                    MaxProgressValue = 1;
                    break;
                case TaskSubType.TechnologyReachLVCount:    // 达到指定等级的科技数量               
                    currentProgressValue = TechnologyModel.Instance.GetReachLVTechnologyCount(condition[1]);
                    MaxProgressValue = condition[2];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.DefenceReachLVCount:    // 达到指定等级的防御数量               
                    currentProgressValue = CityDefenceModel.Instance.GetReachLVDefenceCount(condition[1]);
                    MaxProgressValue = condition[2];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.FormationSoldierCapacityReachCount:    // 阵型兵力达到指定值的阵型数量
                    currentProgressValue = FormationManager.Instance.GetReachSoldierCapacityFormationCount(condition[1]);
                    MaxProgressValue = condition[2];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.AllCountTask:
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.MagicDragonNum:
                    currentProgressValue = MagicDragonModel.Instance.GetOpenLockMDCount();
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.OffcialResNumWithLv:
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.MagicDragonNumWithStar:
                    currentProgressValue = MagicDragonModel.Instance.GetMDCountWithStar(condition[1]);
                    MaxProgressValue = condition[2];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.HeroStarNum:
                    currentProgressValue = BagManager.Inst.GetRoleNumByStar(condition[1]);
                    MaxProgressValue = condition[2];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.HeroUpStarTimes:
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.SoliderNumWithLv:
                    currentProgressValue = BagManager.Inst.GetSoldierNumByLv(condition[1]);
                    MaxProgressValue = condition[2];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.SoliderAwakeNum:
                    currentProgressValue = BagManager.Inst.GetSoldierAwakeNum();
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.BindingAccount:
                    // Account binding counts as 1 of 1 when bound and 0 otherwise.
                    currentProgressValue = AccountBindingManagement.Instance.IsBind ? 1 : 0;
                    MaxProgressValue = 1;
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.SociatyCreatOrJoin:
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.AttackMagicDragonHole: // 任务攻打魔龙洞，服务端累计
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                case TaskSubType.LvRewardBox:    // 领取领主奖励箱
                    currentProgressValue = ServerProgress;
                    MaxProgressValue = condition[1];
                    canFinish = currentProgressValue >= MaxProgressValue;
                    break;
                
            }

            // The day window applies only when an end day is set and it is not earlier than the
            // start day. For example, with start 3 and end 7: on day 2 progress is forced to 0 and
            // unfinishable, on day 9 the server count is compared with max, and days 3 to 7 keep
            // the computed result.
            if (BaseData.TaskEndTime > 0 && BaseData.TaskEndTime >= BaseData.TaskStartTime)
            {
                int dayNum = CommonModel.Inst.GetCreatPlayerPassDay();
                if (dayNum < BaseData.TaskStartTime)
                {
                    currentProgressValue = 0;
                    canFinish = false;
                }
                else if (dayNum > BaseData.TaskEndTime)
                {
                    currentProgressValue = ServerProgress;
                    canFinish = currentProgressValue >= MaxProgressValue;
                }
            }

            // A claimed task never reverts; every other state is rewritten from canFinish on each
            // refresh.
            if (State != TaskState.FinishAndGetAward) {
                State = canFinish ? TaskState.FinishButNotAward : TaskState.UnFinish;
            }
        }

        /// <summary>
        /// 判断任务是否处于开启中
        /// </summary>
        /// <returns></returns>
        public bool IsTaskStart()
        {
            int dayNum = CommonModel.Inst.GetCreatPlayerPassDay();
            // True from the start day onward, counted in days since the player was created.
            return dayNum >= BaseData.TaskStartTime;
        }

        /// <summary>
        /// 判断任务是否已过任务时间
        /// </summary>
        /// <returns></returns>
        public bool IsTaskEnd()
        {
            // A task with no positive end day never counts as ended.
            if (BaseData.TaskEndTime <= 0)
            {
                return false;
            }
            int dayNum = CommonModel.Inst.GetCreatPlayerPassDay();
            return dayNum > BaseData.TaskEndTime;
        }

        /// <summary>
        /// Navigates the player toward completing the task, using BaseData.TaskGoTo, where entry 0
        /// picks the destination type and later entries are its arguments. A type with no case does
        /// nothing.
        /// </summary>
        public void TaskGoTo()
        {
            int[] taskGoTo = BaseData.TaskGoTo;
            TaskGoToType taskGoToType = (TaskGoToType)taskGoTo[0];
            switch (taskGoToType)
            {
                case TaskGoToType.Null:
                    // The Null type shows an empty float message and returns without guiding
                    // anywhere.
                    PopViewManager.Instance.ShowFloatView("", 0.5f, 0f);
                    return;
                case TaskGoToType.Building:
                    FunctionGuide.Instance.GuideBuildingForTask((BuildingSID)taskGoTo[1]);
                    // An optional third entry is stored as BiggerType on the task model.
                    if (taskGoTo.Length > 2)
                    {
                        TaskSystemModel.Inst.BiggerType = taskGoTo[2];
                    }
                    break;
                case TaskGoToType.BuildingUpgrade:
                    FunctionGuide.Instance.GuideBuildingUpgrade((BuildingSID)taskGoTo[1]);
                    break;
                case TaskGoToType.BuildingFunction:
                    FunctionGuide.Instance.GuideBuildingFunction((BuildingSID)taskGoTo[1]);
                    break;
                case TaskGoToType.Duplicate:
                    FunctionGuide.Instance.GuideFightFB();
                    break;
                case TaskGoToType.AssignDuplicate:
                    FunctionGuide.Instance.GuideFightFB(taskGoTo[1]);
                    break;
                case TaskGoToType.Hero:
                    FunctionGuide.Instance.GuideHero();
                    break;
                case TaskGoToType.VIP:
                    FunctionGuide.Instance.GuideVIP();
                    break;
                case TaskGoToType.SociatyTech:
                    // The society task view is closed before guiding to society tech.
                    AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.CloseSociatyTaskView);
                    FunctionGuide.Instance.GuideSociatyTech();
                    break;
                case TaskGoToType.SociatyShop:
                    FunctionGuide.Instance.GuideSociatyShop();
                    break;
                case TaskGoToType.SociatyContribute:
                    FunctionGuide.Instance.GuideSociatyDoante();
                    break;
                case TaskGoToType.AnyResBuildingLVLessThan:
                    FunctionGuide.Instance.GuideAnyResBuildingLVLessThan((ResBuildingType)taskGoTo[1], taskGoTo[2]);
                    // An optional fourth entry is stored as BiggerType, like the optional entry of
                    // the Building case.
                    if (taskGoTo.Length > 3)
                    {
                        TaskSystemModel.Inst.BiggerType = taskGoTo[3];
                    }
                    break;
                case TaskGoToType.AnyResBuildingCanUnlock:
                    FunctionGuide.Instance.GuideAnyResBuildingCanUnlock((ResBuildingType)taskGoTo[1]);
                    break;
                case TaskGoToType.AnyBuildingCanUpgrade:
                    // Guides to a randomly chosen building that can be upgraded and shows a tip
                    // alongside it.
                    FunctionGuide.Instance.GuideBuildingAndOpenCircleFunction(BuildingManager.Inst.RandomCanUpgradeBuilding(), null);
                    PopViewManager.Instance.ShowFloatView(Lang.get("TaskGoTo_Tip1"), 0.5f, 0f);
                    break;
                case TaskGoToType.MapView:
                    FunctionGuide.Instance.GuideMapView();
                    break;
                case TaskGoToType.MainRoadMid:
                    FunctionGuide.Instance.GuideMainRoadMid();
                    break;
                case TaskGoToType.CurrentDuplicate:
                    // TaskGoTo[1] equal to 0 selects difficulty 0; any other value selects 1.
                    LevelModel.Instance.CurrentDiffcultyType = ((LevelDifficultyType)(taskGoTo[1] == 0 ?  0 : 1));
                    LevelItemData levelData = LevelModel.Instance.DestinationItemData;
                    // If the chosen difficulty has no destination level, the difficulty is reset
                    // to Normal and a message is shown instead.
                    if (levelData == null)
                    {
                        LevelModel.Instance.CurrentDiffcultyType = LevelDifficultyType.Normal;
                        PopViewManager.Instance.ShowFloatView(Lang.get("Task_Level_NoDifficluty"), 0.5f, 0f);
                    }
                    else
                    {
                        FunctionGuide.Instance.GuideFightFB(LevelModel.Instance.DestinationItemData.config.id);
                    }
                    break;
                case TaskGoToType.MapViewMonster:
                    FunctionGuide.Instance.GuideMapViewForMonster(BaseData);
                    break;
                case TaskGoToType.MapGroupOccupyTown:
                    FunctionGuide.Instance.GuideMapViewGroupOccupyTown();
                    break;
                case TaskGoToType.MapViewResByLV:
                    FunctionGuide.Instance.GuideMapViewForRes(taskGoTo[1]);
                    break;
                case TaskGoToType.MapViewResByResType:
                    FunctionGuide.Instance.GuideMapViewForResType((ResType)taskGoTo[1]);
                    break;
                case TaskGoToType.MapViewMagicDragonHole:
                    FunctionGuide.Instance.GuideMapViewMagicDragonHole();
                    break;
                case TaskGoToType.MagicDragon:
                    FunctionGuide.Instance.GuideMagicDragonView();
                    break;
                case TaskGoToType.Account_Binding:
                    AccountBindingManagement.Instance.GetBindState(PlatfromInfoWindowType.Binding);
                    break;
                case TaskGoToType.MainShop:
                    FunctionGuide.Instance.GuideShop(Def.ShopType.Mall);
                    break;
                case TaskGoToType.LvAwardBox:
                    FunctionGuide.Instance.GuideLvAwardBox();
                    break;
                case TaskGoToType.MapOpenSearch:
                    // Runs once the map view is shown. It checks that the map controller exists
                    // before opening the panel with the three TaskGoTo arguments.
                    FunctionGuide.Instance.GuideMapView(() =>
                    {
                        if (MapViewController.Instance != null)
                        {
                            NearMapInfoModel.Inst.OpenPanel(MapViewController.Instance.mapView, taskGoTo[1], taskGoTo[2], taskGoTo[3]);
                        }
                    });
                    break;
            }
        }     
        /// <param name="_State">任务最初的状态</param>
        public TaskItemData(long _SID, TaskState _State)
        {
            SID = _SID;
            State = _State;
        }

        /// <summary>
        /// Leaves SID at 0 and State at its default value; Step should be set after SID is filled
        /// in.
        /// </summary>
        public TaskItemData()
        {

        }
    }
}
