/*
 * Keeps the client's task state as a lazily created singleton: the task list, the claimed integral
 * reward box indices and the daily offline refresh timings. Server data arrives through
 * ReadServerTaskData, which replaces everything, and ReadServerPushTaskData, which merges by SID.
 * Both parse each entry with ParseServerData and then call RefreshAllTaskS, which recomputes every
 * task and dispatches one RefreshView event. Init must be called separately to subscribe to global
 * and network events; Dispose removes those handlers and clears the singleton. The query methods
 * filter TaskList by type, state and level, and sort it with TaskItemDataComparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HonorCore.Config;
using HonorFore.App;
using UnityEngine;
using HonorCore.Net.Erl;
using HonorCore.Enent;
using HonorCore.Net;
using HonorCore.Time;

namespace GameLib
{
    public class TaskSystemModel : ModelBase
    {
        // 最大任务类型，
        public int BiggerType;
        /// 当前的任务列表
        public List<TaskItemData> TaskList;
        ///当前已经领取的积分成就奖励
        public List<int> GetBoxRewardList;
        ///当前获取的积分
        public int Integral;
        ///当前日常任务刷新时间
        public int DailyTaskHasRefreshTime;
        ///日常任务线下刷新的时刻
        public List<int> OfflineRefreshTimingS;
        /// 是否重读因为刷新任务错过的请求任务信息
        private bool IsNeedReGetOfflineTaskInfo;

        /// <summary>
        /// Set to null by Dispose, so the next Inst access builds a new model, and that
        /// construction runs the network call again.
        /// </summary>
        private static TaskSystemModel mInst;
        public static TaskSystemModel Inst
        {
            get
            {
                // Created on first access only; the constructor runs OnUpDateTaskInfo, so reading
                // Inst for the first time has a network side effect.
                if (mInst == null)
                    mInst = new TaskSystemModel();
                return mInst;
            }
        }
        public void Init()
        {
            // RefreshTaskModel and OnFunctionUpdate both route to RefreshAllTaskSEvent, which
            // IsCanRefresh gates. Crossing a day schedules a full task list fetch, and a reconnect
            // replays an offline refresh that was missed while disconnected.
            AppMain.Instance.GlobalEvent.AddEvent(TaskChangeEvent.RefreshTaskModel, RefreshAllTaskSEvent);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnFunctionUpdate, RefreshAllTaskSEvent);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnAcrossDay, ResetActiveTaskEvent);
            ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.eNetAction_Reconnect, OnReConnectRefresh);
        }

        public override void Dispose()
        {
            // Removes the same four handlers Init registered, plus the timer bound to
            // NatureRefreshOfflineTaskS. Nulling mInst last makes the next Inst call start from
            // empty lists.
            base.Dispose();
            TaskList.Clear();
            GetBoxRewardList.Clear();
            IsNeedReGetOfflineTaskInfo = false;
            TimerManager.RemoveTimer(NatureRefreshOfflineTaskS);
            AppMain.Instance.GlobalEvent.RemoveEvent(TaskChangeEvent.RefreshTaskModel, RefreshAllTaskSEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnFunctionUpdate, RefreshAllTaskSEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnAcrossDay, ResetActiveTaskEvent);
            ConnectManager.Instance().gameEvent.RemoveEvent(eNetEvent.eNetAction_Reconnect, OnReConnectRefresh);
            mInst = null;
        }

        public TaskAwardBoxConfig CurrentAwardBoxData
        {
            get
            {
                // Walks the configs in the order of the sid array and stops at the first one whose
                // id is at least the player level, so id works as an upper level bound. With ids
                // 10, 20, 30: level 15 gives 20, and level 35 matches nothing and returns the last
                // one read (30). An empty config returns null.
                TaskAwardBoxConfig returnData = null;
                var len = ConfigManager.Instance.GetConfigSidDic<TaskAwardBoxConfig>();
                for (int i = 0; i < len.Length; i++)
                {
                    returnData = ConfigManager.Instance.GetConfigFromDic<TaskAwardBoxConfig>(len[i]);
                    if (PlayerModel.Inst.Lv <= returnData.id)
                        break;
                }
                return returnData;
            }
        }
        /// <summary>
        /// 是否可以刷新任务
        /// </summary>
        public bool IsCanRefresh = true;
        public TaskSystemModel()
        {
            // Both lists are created here, before the network call, so every list method can
            // assume they exist.
            GetBoxRewardList = new List<int>();
            TaskList = new List<TaskItemData>();
            GameNetBase.getNet<TaskSystemNet>().OnUpDateTaskInfo();
        }

        private int mCanOfflineTaskCount = 1;
        /// <summary>
        /// 日常任务自然刷新，只是当前玩家不在线时候
        /// </summary>
        private void NatureRefreshOfflineTaskS()
        {
            // Works in seconds of the day against OfflineRefreshTimingS, which must be sorted
            // ascending (GetOfflineTaskRefreshTiming sorts it). Each call queues exactly one
            // DailyTaskRefresh item whose TimeOverDo calls this method again, forming a chain. An
            // empty list queues nothing and ends the chain. Example with timings [3600, 43200]: at
            // 10000 the wait is 43200-10000=33200; at 50000 both have passed, so the wait is
            // 86400-50000+3600=40000.
            int mCurrentTime = TimeUtils.GetCurrentDaySecondS();
            for (int i = 0; i < OfflineRefreshTimingS.Count; i++)
            {
                if (mCurrentTime == OfflineRefreshTimingS[i])
                {
                    // With no player uid the fetch is skipped, but the next refresh is still
                    // scheduled below.
                    if (!string.IsNullOrEmpty(PlayerModel.Inst.Uid))
                    {
                        if (GameNetBase.isCounectEd)
                        {
                            // The flag is cleared before the request, so a later reconnect does
                            // not fetch a second time.
                            IsNeedReGetOfflineTaskInfo = false;
                            GameNetBase.getNet<TaskSystemNet>().OnGetOfflineTask(() =>
                           {

                           });
                        }
                        else
                        {
                            // While disconnected, the fetch is deferred by this flag;
                            // OnReConnectRefresh performs it once the connection returns.
                            IsNeedReGetOfflineTaskInfo = true;
                        }
                    }
                    // An exact hit on the last timing wraps to tomorrow's first timing. Example:
                    // at 43200 with [3600, 43200] the wait is 86400-43200+3600=46800.
                    if (i == OfflineRefreshTimingS.Count - 1)
                    {
                        MSGQueueItemData mMSGQueueItemData = new MSGQueueItemData(MSGQueueType.DailyTaskRefresh
                                                                , 1
                                                                , TimeKit.GetSecondTime()
                                                                , 86400 - mCurrentTime + OfflineRefreshTimingS[0]);
                        mMSGQueueItemData.TimeOverDo = NatureRefreshOfflineTaskS;
                        MSGQuequeManager.Inst.AddToMSGQueue(mMSGQueueItemData);
                    }
                    else
                    {
                        MSGQueueItemData mMSGQueueItemData = new MSGQueueItemData(MSGQueueType.DailyTaskRefresh
                                                                        , 1
                                                                        , TimeKit.GetSecondTime()
                                                                        , OfflineRefreshTimingS[i + 1] - mCurrentTime);
                        mMSGQueueItemData.TimeOverDo = NatureRefreshOfflineTaskS;
                        MSGQuequeManager.Inst.AddToMSGQueue(mMSGQueueItemData);
                    }
                    // Stopping here keeps the chain to a single queued item per call.
                    break;
                }
                else if (mCurrentTime < OfflineRefreshTimingS[i])
                {
                    // The current time lies before this timing, so the wait is simply the distance
                    // to it, with no fetch now.
                    MSGQueueItemData mMSGQueueItemData = new MSGQueueItemData(MSGQueueType.DailyTaskRefresh
                                            , 1
                                            , TimeKit.GetSecondTime()
                                            , OfflineRefreshTimingS[i] - mCurrentTime);
                    mMSGQueueItemData.TimeOverDo = NatureRefreshOfflineTaskS;
                    MSGQuequeManager.Inst.AddToMSGQueue(mMSGQueueItemData);
                    break;
                }
                else
                {
                    // This timing has already passed. Only when it is the last one does the wrap
                    // to tomorrow's first timing get scheduled; otherwise the loop moves on to the
                    // next timing.
                    if (i == OfflineRefreshTimingS.Count - 1)
                    {
                        MSGQueueItemData mMSGQueueItemData = new MSGQueueItemData(MSGQueueType.DailyTaskRefresh
                                                , 1
                                                , TimeKit.GetSecondTime()
                                                , 86400 - mCurrentTime + OfflineRefreshTimingS[0]);
                        mMSGQueueItemData.TimeOverDo = NatureRefreshOfflineTaskS;
                        MSGQuequeManager.Inst.AddToMSGQueue(mMSGQueueItemData);
                    }
                    continue;
                }
            }
        }
        /// <summary>
        /// 重连刷新当日任务
        /// </summary>
        private void OnReConnectRefresh(params object[] _Args)
        {
            // Runs on every reconnect, but requests offline tasks only if
            // NatureRefreshOfflineTaskS hit a refresh time while disconnected.
            if (IsNeedReGetOfflineTaskInfo)
            {
                IsNeedReGetOfflineTaskInfo = false;
                GameNetBase.getNet<TaskSystemNet>().OnGetOfflineTask(() =>
                {

                });
            }
        }
        /// <summary>
        /// 日常任务自然刷新，只是当前玩家在线时候
        /// </summary>
        private void NaturalRefreshDailyTask()
        {
            // The float message appears only in the response callback, after the offline task
            // request completes.
            GameNetBase.getNet<TaskSystemNet>().OnGetOfflineTask(() =>
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("TaskSystemModel_1"), 0.5f, 0f, false);
            });
        }
        /// <summary>
        /// 读取日常任务刷新的时刻
        /// </summary>
        private void GetOfflineTaskRefreshTiming()
        {
            // The global def is a '+'-separated list of second-of-day values. int.Parse throws on
            // any part that is not numeric. Values are appended without clearing first, so a
            // second call duplicates every timing.
            string mString = GameUtils.GetGlobalDef(GlobalDef.Task_HangUpTaskRefreshTime);
            string[] timeArr = mString.Split('+');
            for (int i = 0; i < timeArr.Length; i++)
            {
                OfflineRefreshTimingS.Add(int.Parse(timeArr[i]));
            }
            // The comparison never returns 0, which is harmless for plain ints; the result is
            // ascending, which NatureRefreshOfflineTaskS depends on.
            OfflineRefreshTimingS.Sort(delegate (int a, int b)
            {
                return a <= b ? -1 : 1;
            });
        }
        /// <summary>
        /// 关闭任务引导界面的时候使用
        /// </summary>
        public void ClearTaskItemDataByStateAndSIDAndType(TaskType _Type, long _TaskSID, TaskState _State)
        {
            // Removes only the first entry matching type, SID and state; any later duplicates stay
            // in the list.
            for (int i = 0; i < TaskList.Count; i++)
            {
                if (TaskList[i].TaskType == _Type &&
                    TaskList[i].SID == _TaskSID && TaskList[i].State == _State)
                {
                    TaskList.RemoveAt(i);
                    break;
                }
            }
        }

        public void AddToTaskList(TaskItemData _TaskItemData)
        {
            // Does no duplicate check. ReadServerPushTaskData calls IsReplaceTaskList first so
            // that known SIDs are replaced rather than appended.
            TaskList.Add(_TaskItemData);
        }
        private void RemoveFormTaskList(TaskItemData _TaskItemData)
        {
            TaskList.Remove(_TaskItemData);
        }

        public bool IsReplaceTaskList(TaskItemData _ItemData)
        {
            // City tasks replace an existing entry with the same SID only while that entry is
            // UnFinish or FinishButNotAward. A city task with an awarded entry of the same SID
            // therefore returns false, and the caller appends a second entry. Other types replace
            // the first entry with the same SID whatever its state. Returns false when nothing was
            // replaced.
            for (int i = 0; i < TaskList.Count; i++)
            {
                if (_ItemData.TaskType == TaskType.City)
                {
                    if (_ItemData.SID == TaskList[i].SID && (TaskList[i].State == TaskState.UnFinish || TaskList[i].State == TaskState.FinishButNotAward))
                    {
                        TaskList[i] = _ItemData;
                        return true;
                    }
                }
                else
                {
                    if (_ItemData.SID == TaskList[i].SID)
                    {
                        TaskList[i] = _ItemData;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 根据类型获取排序后的任务
        /// </summary>
        /// <returns> 排序后的任务列表</returns>
        /// <param name="_TaskType">Task类型.</param>
        public List<TaskItemData> GetTypeSortedTaskList(TaskType _TaskType, bool _IsSort = false, bool _IsAddBeforeStepTask = false)
        {
            // Keeps tasks of the given type that pass ReachLVRequest. With _IsAddBeforeStepTask,
            // synthetic earlier-step entries follow each task and skip the level check. Whatever
            // _IsSort is, SortTaskLsit sorts the result with TaskItemDataComparer(false).
            List<TaskItemData> TempTaskItemDataS = new List<TaskItemData>();
            for (int i = 0; i < TaskList.Count; i++)
            {
                if (TaskList[i].TaskType == _TaskType && TaskList[i].ReachLVRequest())
                {
                    TempTaskItemDataS.Add(TaskList[i]);
                    if (_IsAddBeforeStepTask)
                    {
                        TempTaskItemDataS.AddRange(GetAllBeforeStepTask(TaskList[i]));
                    }
                }
            }
            TempTaskItemDataS = SortTaskLsit(TempTaskItemDataS, _IsSort);
            return TempTaskItemDataS;
        }

        public List<TaskItemData> GetSortSpecialTaskList()
        {
            // MainTask entries are always eligible. ActiveTask and City entries are eligible only
            // while their functions are open, checked without logging. The level filter then
            // applies to every eligible entry.
            List<TaskItemData> TempTaskItemDataS = new List<TaskItemData>();
            for (int i = 0; i < TaskList.Count; i++)
            {
                if (TaskList[i].TaskType == TaskType.MainTask
                    || (TaskList[i].TaskType == TaskType.ActiveTask && FunctionModel.Instance.IsOpen(FUNCTION_ID.ActivityTask, false))
                    || (TaskList[i].TaskType == TaskType.City && FunctionModel.Instance.IsOpen(FUNCTION_ID.SociatySystem, false)))
                {
                    if (TaskList[i].ReachLVRequest())
                        TempTaskItemDataS.Add(TaskList[i]);
                }
            }
            TempTaskItemDataS.Sort(new TaskItemDataComparer(false));
            return TempTaskItemDataS;
        }

        /// <summary>
        /// 根据类型清除task
        /// </summary>
        public void RemoveAllTypeTask(TaskType _TaskType)
        {
            // Iterates backwards so that RemoveAt does not shift unvisited entries and skip one.
            for (int i = TaskList.Count - 1; i >= 0; i--)
            {
                if (TaskList[i].TaskType == _TaskType)
                {
                    TaskList.RemoveAt(i);
                }
            }
        }
        private void RefreshAllTaskSEvent(params object[] _Args)
        {
            // When IsCanRefresh is false, event-driven refreshes are ignored, including the
            // FirstWeekActivityModel refresh. Direct calls to RefreshAllTaskS still run.
            if (IsCanRefresh)
            {
                RefreshAllTaskS();
                FirstWeekActivityModel.Inst.ReFreshAllTask();
            }
        }

        // 做到垮天的时候刷新下任务
        private void ResetActiveTaskEvent(params object[] _Args)
        {
            // Waits two seconds after crossing the day and then requests the whole task list from
            // the server.
            TimerManager.AddTimer(2.0f, () =>
           {
               GameNetBase.getNet<TaskSystemNet>().OnGetTaskList();
           }, true);
        }
        /// <summary>
        /// 集中刷新所有任务
        /// </summary>
        public void RefreshAllTaskS()
        {
            // Recomputes each task's progress and state, then dispatches RefreshView once for the
            // whole batch rather than once per task.
            for (int i = TaskList.Count - 1; i >= 0; i--)
            {
                TaskList[i].RefreshTaskProgressAndState();
            }
            AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshView);
        }
        public TaskAwardBoxState GetAwardBoxState(int _Index)
        {
            // _Index is 1-based and selects the threshold IntegralArr[_Index - 1].
            // GetBoxRewardList holds the 1-based indices of boxes already claimed, and it is
            // consulted only once the threshold is reached. Example: IntegralArr [20, 50, 100],
            // integral 60, claimed {1}: index 1 is HasGetAward, 2 is CanGetAward, 3 is
            // CanTGetAward.
            if (GetCurrentIntegral() >= CurrentAwardBoxData.IntegralArr[_Index - 1])
            {
                if (GetBoxRewardList.Contains(_Index))
                {
                    return TaskAwardBoxState.HasGetAward;
                }
                else
                {
                    return TaskAwardBoxState.CanGetAward;
                }
            }
            else
            {
                return TaskAwardBoxState.CanTGetAward;
            }
        }

        /// <summary>
        /// 获取当前积分
        /// </summary>
        /// <returns>The current integral.</returns>
        public int GetCurrentIntegral()
        {
            // Sums over the level-filtered ActiveTask list. For a task at step n, it adds the
            // taskIntegral of configs stepTaskArr[0] to stepTaskArr[n-2], which are the earlier
            // steps. It adds the task's own taskIntegral only when that task is FinishAndGetAward.
            // Example: step 3 with earlier step integrals 10 and 15, awarded, own value 20, gives
            // 45.
            List<TaskItemData> tempDatas = GetTypeSortedTaskList(TaskType.ActiveTask);
            int totalIntegral = 0;
            for (int i = 0; i < tempDatas.Count; i++)
            {
                TaskItemData mTaskItemData = tempDatas[i];
                if (mTaskItemData.Step != 0)
                {
                    for (int j = 1; j < mTaskItemData.Step; j++)
                    {
                        TaskSystemConfig mTaskSystemConfig = ConfigManager.Instance.GetConfigFromDic<TaskSystemConfig>(mTaskItemData.SID);
                        var BeforeStepTaskID = mTaskSystemConfig.stepTaskArr[j - 1];
                        var mTaskSystemConfigBeforeStep = ConfigManager.Instance.GetConfigFromDic<TaskSystemConfig>(BeforeStepTaskID);
                        totalIntegral += mTaskSystemConfigBeforeStep.taskIntegral;
                    }
                }
                if (mTaskItemData.State == TaskState.FinishAndGetAward)
                {
                    totalIntegral += mTaskItemData.BaseData.taskIntegral;
                }
            }
            return totalIntegral;
        }

        public void ReadServerTaskData(ErlArray _ServerArr)
        {
            /// 请求到了任务的数据
            GetBoxRewardList.Clear();
            // Element 0 holds the claimed box indices as ErlInt values; element 1 holds the task
            // entries.
            ErlArray mGetRewardArr = (ErlArray)_ServerArr.Value[0];
            if (mGetRewardArr.Value.Length > 0)
            {
                for (int i = 0; i < mGetRewardArr.Value.Length; i++)
                {
                    GetBoxRewardList.Add(((ErlInt)mGetRewardArr.Value[i]).Value);
                }
            }
            // This is a full replace: both lists are rebuilt from the server data, and entries
            // that ParseServerData rejects (step -1) are dropped.
            TaskList.Clear();
            ErlArray TempErlArray = (ErlArray)_ServerArr.Value[1];
            int TempTaskNumber = TempErlArray.Value.Length;
            for (int i = 0; i < TempTaskNumber; i++)
            {
                TaskItemData TempTaskItemData = ParseServerData((ErlArray)TempErlArray.Value[i]);
                if (TempTaskItemData != null)
                {
                    TaskList.Add(TempTaskItemData);
                }
            }
            RefreshAllTaskS();
        }
        public void ReadServerPushTaskData(ErlKVMessage _PushServerData)
        {
            // Pushed entries come under the "msg" key. Each one replaces a matching task through
            // IsReplaceTaskList or is otherwise appended, and tasks absent from the push stay as
            // they were.
            ErlArray messageArr = (ErlArray)_PushServerData.GetValue("msg");
            // 请求的是任务的更新数据
            int TempTaskNumber = messageArr.Value.Length;
            for (int i = 0; i < TempTaskNumber; i++)
            {
                TaskItemData TempTaskItemData = ParseServerData((ErlArray)messageArr.Value[i]);
                if (TempTaskItemData != null && !IsReplaceTaskList(TempTaskItemData))
                {
                    AddToTaskList(TempTaskItemData);
                }
            }
            RefreshAllTaskS();
        }

        private TaskItemData ParseServerData(ErlArray _SingleData)
        {
            // Entry layout: [0] SID string, [1] type, [2] step, [3] progress array, [4] state
            // string, and for City entries [5] end time and [6] town sid. The City subtype is
            // chosen from the raw type.
            TaskType _Type = (TaskType)((ErlInt)_SingleData.Value[1]).Value;
            TaskItemData TaskData = null;
            if (_Type == TaskType.City)
            {
                TaskData = new TownTaskData();
            }
            else
            {
                TaskData = new TaskItemData();
            }
            TaskData.SID = long.Parse(_SingleData.Value[0].GetValueString());
            TaskData.TaskType = _Type;
            // ActiveRandomTask is stored as ActiveTask, so every active task query, integral sum
            // and count also covers random tasks.
            if (TaskData.TaskType == TaskType.ActiveRandomTask)
                TaskData.TaskType = TaskType.ActiveTask;
            TaskData.Step = ((ErlInt)_SingleData.Value[2]).Value;
            // Step -1 marks an entry to discard; both callers skip null results.
            if (TaskData.Step == -1)
            {
                return null;
            }
            if (((ErlArray)_SingleData.Value[3]).Value.Length > 0)
            {
                var mErlArray = _SingleData.Value[3] as ErlArray;
                TaskData.ServerProgress = int.Parse(mErlArray.Value[0].GetValueString());

            }
            else
            {
                // An empty progress array is stored as -1, kept apart from a real progress of 0.
                TaskData.ServerProgress = -1;
            }
            TaskData.State = (TaskState)StringUtils.Str2Int(_SingleData.Value[4].GetValueString());
            if (TaskType.City == TaskData.TaskType)
            {
                // The cast succeeds because City entries were constructed as TownTaskData above.
                TownTaskData mTownTaskData = TaskData as TownTaskData;
                mTownTaskData.EndTime = StringUtils.Str2Int(_SingleData.Value[5].GetValueString());
                mTownTaskData.TownSid = StringUtils.Str2Int(_SingleData.Value[6].GetValueString());
                return mTownTaskData;
            }
            return TaskData;
        }

        private List<TaskItemData> GetAllBeforeStepTask(TaskItemData _CurrentStepTask)
        {
            // Builds synthetic entries for steps 1 to Step-1, with the same SID and type, marked
            // FinishAndGetAward; all other fields keep their defaults. Step 3 yields steps 1 and
            // 2; a Step of 0 or 1 yields none.
            List<TaskItemData> _BeforeStepTaskItemDataS = new List<TaskItemData>();
            for (int i = 1; i < _CurrentStepTask.Step; i++)
            {
                TaskItemData TempTaskItemData = new TaskItemData();
                TempTaskItemData.SID = _CurrentStepTask.SID;
                TempTaskItemData.TaskType = _CurrentStepTask.TaskType;
                TempTaskItemData.Step = i;
                TempTaskItemData.State = TaskState.FinishAndGetAward;
                _BeforeStepTaskItemDataS.Add(TempTaskItemData);
            }
            return _BeforeStepTaskItemDataS;
        }

        public long[][] ParseAwardData(long[][] _ArrayData)
        {
            // Copies the first two values of each row into new 2-element rows, so extra columns
            // are dropped and a row shorter than 2 throws IndexOutOfRangeException.
            long[][] mTempAwardArray = new long[_ArrayData.Length][];
            for (int i = 0; i < _ArrayData.Length; i++)
            {
                mTempAwardArray[i] = new long[2];
                mTempAwardArray[i][0] = _ArrayData[i][0];
                mTempAwardArray[i][1] = _ArrayData[i][1];
            }
            return mTempAwardArray;
        }

        private int TaskAwardConvert(long _Num)
        {
            // The cast binds to _Num before the multiplication. Example: 5 at level 30 gives 150.
            return (int)_Num * PlayerModel.Inst.Lv;
        }
        public bool IsHasTask()
        {
            return TaskList.Count > 0;
        }

        public bool IsTaskFinishByTaskId(long taskId)
        {
            // Checks only the first entry with this SID. A missing task counts as not finished.
            for (int i = 0; i < TaskList.Count; i++)
            {
                if (TaskList[i].SID == taskId)
                {
                    return TaskList[i].State != TaskState.UnFinish;
                }
            }
            return false;
        }

        /// 是否领取任务（任务自动完成）
        public bool IsTaskAwardByTaskId(long taskId)
        {
            // Checks only the first entry with this SID. A missing task counts as awarded (true),
            // the opposite default to IsTaskFinishByTaskId.
            for (int i = 0; i < TaskList.Count; i++)
            {
                if (TaskList[i].SID == taskId)
                {
                    return TaskList[i].State == TaskState.FinishAndGetAward;
                }
            }
            return true;
        }

        public bool IsHasMainTask()
        {
            // Goes through GetTypeSortedTaskList, so main tasks above the player's level are not
            // counted.
            return GetTypeSortedTaskList(TaskType.MainTask).Count > 0;
        }
        public bool IsHasUnFinishTask(TaskType _Type)
        {
            return IsHasTheStateTaskOfTaskType(_Type, TaskState.UnFinish);
        }
        public bool IsHasTheStateTaskOfTaskType(TaskType _Type, TaskState _State)
        {
            for (int i = 0; i < TaskList.Count; i++)
            {
                if (TaskList[i].State == _State && TaskList[i].TaskType == _Type)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 任务排序
        /// </summary>
        /// <returns>The task lsit.</returns>
        /// <param name="_TaskItemDataS">Task item data s.</param>
        /// <param name="_IsCanGetTopTwo">If set to <c>true</c> _Is can get top two.</param>
        private List<TaskItemData> SortTaskLsit(List<TaskItemData> _TaskItemDataS, bool _IsCanGetTopTwo = false)
        {
            // Sorts a copy, so the caller's list order is untouched. The second parameter has no
            // effect on the result.
            List<TaskItemData> TempList = new List<TaskItemData>();
            TempList.AddRange(_TaskItemDataS);
            TempList.Sort(new TaskItemDataComparer(false));
            return TempList;
        }

        public int TaskSortComparer(TaskItemData a, TaskItemData b)
        {
            // Higher SortId comes first; ties fall back to ascending BaseData.TaskSortID. This is
            // a different order from TaskItemDataComparer.
            if (a.SortId != b.SortId)
                return b.SortId - a.SortId;
            return a.BaseData.TaskSortID - b.BaseData.TaskSortID;

        }

        /// <summary>
        /// 根据类型和状态获取任务
        /// </summary>
        /// <returns>The type and state task list.</returns>
        /// <param name="_Type">Type.</param>
        /// <param name="_State">State.</param>
        /// <param name="_IsSort">是否进行排序</param>
        /// <param name="_IsAddBeforeStepTask">如果任务没有完成但是有部分步骤任务可以做，则取出已完成的步骤任务</param>
        public List<TaskItemData> GetTypeAndStateTaskList(TaskType _Type, TaskState _State, bool _IsSort = false, bool _IsAddBeforeStepTask = false)
        {
            // Unlike GetTypeSortedTaskList there is no level filter here, and sorting happens only
            // when _IsSort is true, using TaskSortComparer. That comparer reads BaseData on the
            // synthetic step entries as well.
            List<TaskItemData> TempArr = new List<TaskItemData>();
            for (int i = 0; i < TaskList.Count; i++)
            {
                if (TaskList[i].TaskType == _Type && TaskList[i].State == _State)
                {
                    TempArr.Add(TaskList[i]);
                    if (_IsAddBeforeStepTask)
                    {
                        TempArr.AddRange(GetAllBeforeStepTask(TaskList[i]));
                    }
                }
            }

            if (_IsSort)
            {
                TempArr.Sort(new Comparison<TaskItemData>(TaskSortComparer));
            }
            return TempArr;
        }

        public List<TaskType> GetHasnotGetAwardTaskTypeS()
        {
            // Returns at most two types, MainTask before ActiveTask, each included when at least
            // one of its tasks awaits its reward. Other task types are ignored.
            int BigTaskNumber = 0;
            int SmallTaskNumber = 0;
            List<TaskType> mTemptaskData = new List<TaskType>();
            for (int i = 0; i < TaskList.Count; i++)
            {
                if (TaskList[i].State == TaskState.FinishButNotAward)
                {
                    switch (TaskList[i].TaskType)
                    {
                        case TaskType.MainTask:
                            BigTaskNumber++;
                            break;
                        case TaskType.ActiveTask:
                            SmallTaskNumber++;
                            break;
                    }
                }
            }
            if (BigTaskNumber > 0)
            {
                mTemptaskData.Add(TaskType.MainTask);
            }
            if (SmallTaskNumber > 0)
            {
                mTemptaskData.Add(TaskType.ActiveTask);
            }
            return mTemptaskData;
        }
        public bool IsHasNotGetAwardTask(TaskType _Type)
        {
            return IsHasTheStateTaskOfTaskType(_Type, TaskState.FinishButNotAward);
        }

        public bool CheckTaskSystemIsOpenByTaskType(TaskType type, bool bShowLog = false)
        {
            // MainTask is always open. ActiveTask, SociatyTask and City each depend on their own
            // function id, and any other type returns false.
            if (type == TaskType.MainTask)
                return true;
            if (type == TaskType.ActiveTask && FunctionModel.Instance.IsOpen(FUNCTION_ID.ActivityTask, bShowLog))
                return true;
            if (type == TaskType.SociatyTask && FunctionModel.Instance.IsOpen(FUNCTION_ID.SociatySystem_Task, bShowLog))
                return true;
            if (type == TaskType.City && FunctionModel.Instance.IsOpen(FUNCTION_ID.EmperorTask, bShowLog))
                return true;
            return false;
        }

        /// 可领取任务的数量
        public int GetFinishButNotAwardCount()
        {
            // Counts only MainTask and ActiveTask entries awaiting reward, and only while their
            // task system is open, without logging.
            var count = 0;
            for (int i = 0; i < TaskList.Count; i++)
            {
                var type = TaskList[i].TaskType;
                if (type == TaskType.MainTask || type == TaskType.ActiveTask)
                {
                    if (CheckTaskSystemIsOpenByTaskType(type) && (TaskList[i].State == TaskState.FinishButNotAward))
                    {
                        count++;
                    }
                }
            }

            return count;
        }
        /// 根据类型获取可领取任务的数量
        public int GetFinishButNotAwardCountBy(TaskType _Type)
        {
            // Counts entries of _Type awaiting reward, gated by CheckTaskSystemIsOpenByTaskType,
            // so a type not handled there always counts 0.
            var count = 0;
            for (int i = 0; i < TaskList.Count; i++)
            {
                var type = TaskList[i].TaskType;
                if (CheckTaskSystemIsOpenByTaskType(type) && TaskList[i].State == TaskState.FinishButNotAward
                && TaskList[i].TaskType == _Type)
                {
                    count++;
                }
            }

            return count;
        }

        /// 可领取奖励箱的数量
        public int GetUnclaimedAwardBoxCount()
        {
            // Visits box indices 1 to IntegralArr.Length. Each GetAwardBoxState call reloads
            // CurrentAwardBoxData and recomputes the integral from the task list.
            var count = 0;
            for (int i = 0; i < CurrentAwardBoxData.IntegralArr.Length; i++)
            {
                if (GetAwardBoxState(i + 1) == TaskAwardBoxState.CanGetAward)
                {
                    count++;
                }
            }
            return count;
        }

        ///在荣耀之路 提升武力 根据任务子类型检查有没有可领取的任务
        public bool CheckKnightGloryTaskRed(int mChildType)
        {
            // A mChildType of -1 checks every level-eligible KnightGloryTask; any other value
            // keeps only the tasks whose config TaskChildType matches. True as soon as one of them
            // awaits its reward.
            var gloryTasks = GetTypeSortedTaskList(TaskType.KnightGloryTask);
            List<TaskItemData> shownTasks = new List<TaskItemData>();
            if (mChildType == -1)
            {
                shownTasks = gloryTasks;
            }
            else
            {
                shownTasks = gloryTasks.FindAll(p => p.BaseData.TaskChildType == mChildType);
            }

            for (int i = 0; i < shownTasks.Count; i++)
            {
                if (shownTasks[i].State == TaskState.FinishButNotAward)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// The flag chosen at construction reverses only the SortId step of the order. With false,
    /// higher SortId comes first; with true, lower SortId comes first.
    /// </summary>
    public class TaskItemDataComparer : IComparer<TaskItemData>
    {
        bool mStateComparer;
        public TaskItemDataComparer(bool _StateCompare)
        {
            mStateComparer = _StateCompare;
        }

        public int Compare(TaskItemData a, TaskItemData b)
        {
            // After SortId, non-random tasks come before random ones, then ascending SID, then
            // ascending Step. Entries equal on all four keys return 0, so synthetic step entries
            // of one task sort by Step.
            int result = 0;
            if (a.SortId > b.SortId)
            {
                result = mStateComparer ? 1 : -1;
            }
            else if (a.SortId < b.SortId)
            {
                result = mStateComparer ? -1 : 1;
            }
            else if (a.BaseData.IsRandomTask != b.BaseData.IsRandomTask)
            {
                result = a.BaseData.IsRandomTask ? 1 : -1;
            }
            else if (a.SID > b.SID)
            {
                result = 1;
            }
            else if (a.SID < b.SID)
            {
                result = -1;
            }
            else if (a.Step > b.Step)
            {
                result = 1;
            }
            else if (a.Step < b.Step)
            {
                result = -1;
            }
            return result;
        }

    }
}
