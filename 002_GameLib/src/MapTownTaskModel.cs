/*
 * Tracks city tasks in two places: per-town task lists fetched from the server, and accepted tasks
 * held in the shared task system list as TownTaskData with an end time. InitTownTaskList parses
 * each server reply into TaskDataListWithTown, keyed by town sid, and GetTownTaskList and
 * AcceptTownTask expect that entry to exist, so a fetch must come first. Accepting copies a task
 * into the task system with a deadline; abandoning bumps HasAandonTaskCount and drops the town
 * entry so it is fetched again. Daily limits are the player-level config plus the VIP addition,
 * and the across-day event clears expired tasks, every town cache and the abandon count.
 */
using System.Collections.Generic;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Enent;
using HonorCore.Config;
using HonorCore.Time;

namespace GameLib
{
/// <summary>
/// A city task: IsGetTask marks a task already taken from a town list, TownSid ties it to its town,
/// and EndTime is the deadline in seconds set on accept. Clone is a shallow memberwise copy.
/// </summary>
public class TownTaskData : TaskItemData, System.ICloneable
{
    public bool IsGetTask = false;
    public long TownSid = 0;
    public long EndTime = 0;


    /// <summary>
    /// Looks the town up in MapTownModel.Instance.TownDataS by TownSid on every read; nothing is
    /// cached here.
    /// </summary>
    public MiniMapTownData TownData
    {
        get { return MapTownModel.Instance.TownDataS[TownSid]; }
    }

    public object Clone()
    {
        return this.MemberwiseClone();
    }
}

public class MapTownTaskModel : ModelBase
{

    private static MapTownTaskModel instance;
    /// <summary>
    /// Built on first access, and the constructor then registers ClearData for the across-day
    /// event. Dispose nulls the field, so the next access builds a new instance.
    /// </summary>
    public static MapTownTaskModel Inst
    {
        get
        {
            if (instance == null)
                instance = new MapTownTaskModel();

            return instance;
        }
    }

    /// <summary>
    /// Town sid mapped to that town's tasks as last parsed from the server. An entry is removed on
    /// abandon, and all entries are cleared at day change.
    /// </summary>
    private Dictionary<long,List<TownTaskData>> TaskDataListWithTown = new Dictionary<long, List<TownTaskData>>();

    /// <summary>
    /// Abandons counted today. It is incremented in AbandonTownTask's success callback, reset in
    /// ClearData and compared with MaxCanAbandonCount.
    /// </summary>
    public int HasAandonTaskCount = 0;

    private MapTownTaskModel()
    {
        Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, ClearData);
    }


    /// <summary>
    /// Counts City tasks whose EndTime is still in the future. For example, EndTime 1000 at second
    /// 900 is counted, but at second 1000 it is not. Every City entry must be a TownTaskData for
    /// the as-cast to yield an object.
    /// </summary>
    public int TodayGetTaskNum()
    {
        List<TaskItemData> tempList = TaskSystemModel.Inst.GetTypeSortedTaskList(TaskType.City);

        int result = tempList.FindAll(data =>
            {
                var townTask = (data as TownTaskData);
                return townTask.EndTime > TimeKit.GetSecondTime();
            }
            ).Count;
        return result;

    }

    /// <summary>
    /// Returns City tasks from the task system except those already finished and rewarded.
    /// </summary>
    public List<TaskItemData> GetTaskList()
    {
        List<TaskItemData> tempList = TaskSystemModel.Inst.GetTypeSortedTaskList(TaskType.City);
        List<TaskItemData> resultList = tempList.FindAll((data) =>
            {
                return data.State != TaskState.FinishAndGetAward;
            });
        return resultList;
    }
    /// <summary>
    /// 得到可领取奖励的衙门任务个数
    /// </summary>
    /// <returns></returns>
    public int FinishButNotAwardTsakNum()
    {
        int FinishButNotAwardTaskCount = 0;
        // GetTaskList has already dropped rewarded tasks, so this counts finished tasks whose
        // reward is still waiting.
        List<TaskItemData> tempList = GetTaskList();

        for (int i = 0; i < tempList.Count; i++)
        {
            if (tempList[i].State == TaskState.FinishButNotAward)
            {
                FinishButNotAwardTaskCount++;
            }

        }
        return FinishButNotAwardTaskCount;
    }

    /// <summary>
    /// Searches the cached list of every city the player's sociaty occupies; if the sid appears in
    /// several, the last city checked wins. GetTownTaskList throws for any occupied city without a
    /// cached list, and the method throws when nothing matches.
    /// </summary>
    public TownTaskData GeTownTaskDataBySid(long sid)
    {
        TownTaskData result = null;

        SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList.ForEach(
            (cityData) =>
            {
                var found = GetTownTaskList(cityData.SID).Find(townTaskData => townTaskData.SID == sid);
                if (found != null)
                    result = found;
            });
        if (result == null)
            throw new System.Exception("没有找到对应的任务数据 sid:"+sid);
        return result;
    }
    /// <summary>
    /// 从服务器获取某城池任务信息
    /// </summary>
    /// <param name="townsid"></param>
    /// <param name="onComplete"></param>
    public void GetTownTaskListFromServer(long townsid, CallBack<List<TownTaskData>> onComplete)
    {
        // The reply is parsed into TaskDataListWithTown first, so onComplete receives the same
        // list object the cache holds.
        GameNetBase.getNet<TaskSystemNet>().GetTownTaskList(
            townsid,
            (obj) =>
            {

                InitTownTaskList(townsid, obj as ErlArray);
                if (onComplete != null)
                    onComplete(TaskDataListWithTown[townsid]);

            }
            );
    }
    /// <summary>
    /// 从服务器获取所有当前己占领城池的任务
    /// </summary>
    /// <param name="onComplete"></param>
    public void GetAllGettedTownTaskListFromServer(CallBack<List<TownTaskData>> onComplete)
    {

        // Sends one request per occupied city, gathers only taken tasks, and calls onComplete once
        // when the last reply brings remaining to zero. For example, three cities start remaining
        // at 3, and whichever reply arrives third fires the callback.
        var townDatas =  SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList;
        List<TownTaskData> townTaskDatas = new List<TownTaskData>();
        int remaining = townDatas.Count;
        // With no occupied cities no reply would ever arrive, so the callback runs at once with an
        // empty list.
        if (remaining == 0)
        {
            if (onComplete != null)
                onComplete(townTaskDatas);
            return;
        }

        for (int i = 0; i < townDatas.Count; i++)
        {
            GetTownTaskListFromServer(townDatas[i].SID,(tasks)=>
                {
                    for (int j = 0; j < tasks.Count; j++)
                    {
                        if (tasks[j].IsGetTask)
                        {
                            townTaskDatas.Add(tasks[j]);
                        }
                    }
                    if(--remaining == 0)
                    {
                        if (onComplete != null)
                            onComplete(townTaskDatas);
                    }
                });
        }
     
    }

    /// <summary>
    /// Throws if the town was never fetched, or was dropped by an abandon or a day change.
    /// </summary>
    public List<TownTaskData> GetTownTaskList(long townsid)
    {
        if (TaskDataListWithTown.ContainsKey(townsid))
        {
            return TaskDataListWithTown[townsid];
        }
        else
        {
            throw new System.Exception("找不到对应的城池数据");
        }
    }

    /// <summary>
    /// 当前帝国衙门每日能完成的衙门任务上线为
    /// </summary>
    public int MaxCanGetCount
    {
        // The daily accept cap is the level config count plus the current VIP addition; for
        // example, 5 + 2 gives 7.
        get {
            var userCfg = PlayerModel.Inst.GetUserConfigByLevel(PlayerModel.Inst.Lv);
            int userConfigCount = userCfg.MapTownTaskCount;
            int vipAddition = VIPModel.Inst.GetCurrentBaseConfig().MapTownTaskCountAddition;
            return  userConfigCount + vipAddition;
        }
    }
    /// <summary>
    /// 每日可放弃任务次数
    /// </summary>
    public int MaxCanAbandonCount
    {
        get {
            // Uses the same sum as MaxCanGetCount, but with the abandon fields of both configs.
            var userCfg = PlayerModel.Inst.GetUserConfigByLevel(PlayerModel.Inst.Lv);
            int userConfigCount = userCfg.MapTownTaskAbandonCount;
            int vipAddition = VIPModel.Inst.GetCurrentBaseConfig().MapTownTaskAbandonCountAddition;
            return userConfigCount + vipAddition;
        }
    
    }
    /// <summary>
    /// 是否能放弃任务
    /// </summary>
    public bool IsCanAbandonTask
    {
        get
        {
           
            // True while abandons remain; for example, a cap of 3 with 2 used leaves 1.
            return MaxCanAbandonCount - HasAandonTaskCount > 0;
        }
    }

    /// <summary>
    /// 能否领新任务
    /// </summary>
    /// <returns></returns>
    public bool CanGetNewTask()
    {
        // Only accepted tasks that have not expired count against the cap.
        return TodayGetTaskNum() < MaxCanGetCount;
    }
    /// <summary>
    /// 判断任务列表中是否有不能继续进行的衙门请求
    /// </summary>
    /// <returns></returns>
    public bool HasOldTask()
    {
        // True as soon as any City task's EndTime has passed. Such tasks are removed by
        // ClearMineTaskData at day change unless they are FinishButNotAward.
        List<TaskItemData> tempList = TaskSystemModel.Inst.GetTypeSortedTaskList(TaskType.City);

        for (int i = 0; i < tempList.Count; i++)
        {
            var townTaskData = tempList[i] as TownTaskData;
            if (townTaskData.EndTime < TimeKit.GetSecondTime())
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 判断任务列表中是否有某个任务
    /// </summary>
    /// <param name="TaskId"></param>
    /// <returns></returns>
    public bool CanGetTaskById(long TaskId)
    {
        // Returns false only when a City task with this sid exists and is still UnFinish. Any
        // other state, or no match, returns true.
        List<TaskItemData> tempList = TaskSystemModel.Inst.GetTypeSortedTaskList(TaskType.City);

        for (int i = 0; i < tempList.Count; i++)
        {
            if (tempList[i].SID == TaskId && tempList[i].State == TaskState.UnFinish)
            {
                return false;
            }
        }
        return true;
    }

    public void InitTownTaskList(long townSid,ErlArray arr)
    {
        // Value[0] holds sids of tasks still open (IsGetTask false), and Value[1] holds sids
        // already taken (IsGetTask true). Each sid becomes a fresh TownTaskData with step 0 and
        // EndTime left at 0.
        var activityList = (arr.Value[0] as ErlArray);

        List<TownTaskData> result = new List<TownTaskData>();

        for (int i = 0; i < activityList.Value.Length; i++)
        {
            var task = new TownTaskData();
            task.SID = StringUtils.Str2Long(activityList.Value[i].GetValueString());
            task.IsGetTask = false;
            task.Step = 0;
            task.TaskType = TaskType.City;
            task.TownSid = townSid;
            result.Add(task);
        }

        var finishList = (arr.Value[1] as ErlArray);

        for (int i = 0; i < finishList.Value.Length; i++)
        {
            var task = new TownTaskData();
            task.SID = StringUtils.Str2Long(finishList.Value[i].GetValueString());
            task.IsGetTask = true;
            task.TaskType = TaskType.City;
            task.TownSid = townSid;
            task.Step = 0;
            result.Add(task);
        }
        // The combined list replaces any earlier entry for this town.
        TaskDataListWithTown[townSid] = result;

    }
    /// <summary>
    /// 接受衙门任务
    /// </summary>
    /// <param name="townSid"> 城池sid</param>
    /// <param name="taskSid">任务sid</param>
    public void AcceptTownTask(long townSid, long taskSid)
    {
        // The indexer throws if this town has not been fetched. If no task matches the sid,
        // taskData stays null and the Clone call below throws.
        List<TownTaskData> taskItemList = TaskDataListWithTown[townSid];

        TownTaskData taskData = null;
        for (int i = 0; i < taskItemList.Count; i++)
        {
            if (taskItemList[i].SID == taskSid)
            {
                taskData = taskItemList[i];
                taskData.IsGetTask = true;
                break;
            }
        }

        // The task system gets a copy, so its progress, state and EndTime live apart from the
        // cached town entry, which only has IsGetTask set. The deadline is the current second
        // count plus TimeUtils.GetSecondsToSpecDay(0, 0, 1).
        TownTaskData taskDataCopy = taskData.Clone() as TownTaskData;
        taskDataCopy.RefreshTaskProgressAndState();
        taskDataCopy.EndTime = TimeKit.GetSecondTime() + TimeUtils.GetSecondsToSpecDay(0, 0, 1);
        TaskSystemModel.Inst.AddToTaskList(taskDataCopy);
    }

    /// <summary>
    /// Returns true when the town has no cache entry, or when every cached task is taken, including
    /// an empty list. A single untaken task keeps the cache in use.
    /// </summary>
    public bool IsNeedRefreshTownTask(long townsid)
    {
        if (!TaskDataListWithTown.ContainsKey(townsid))
            return true;

        List<TownTaskData> taskItemList = TaskDataListWithTown[townsid];
        for (int i = 0; i < taskItemList.Count; i++)
        {
            if (taskItemList[i].IsGetTask == false)
                return false;
        }
        return true;
    }

    public void AbandonTownTask(long taskSid, long townSid, CallBack onComplete)
    {
        // On server success, counts the abandon and removes the unfinished City task with this
        // sid. It then shows a tip, requests a red-point refresh and drops the town cache so the
        // next view fetches it again.
        GameNetBase.getNet<TaskSystemNet>().AbandonTownTask(taskSid, townSid,
            () =>
            {
                ++HasAandonTaskCount;
                TaskSystemModel.Inst.ClearTaskItemDataByStateAndSIDAndType(TaskType.City, taskSid, TaskState.UnFinish);
                PopViewManager.Instance.ShowFloatView(Lang.get("MapTownTask_Tip1"));
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Task_All);         
                SetTaskDataListWithTownChange(townSid);
                if (onComplete != null)
                    onComplete();
            });
    }
    /// <summary>
    /// Once the entry is gone, IsNeedRefreshTownTask returns true and GetTownTaskList throws until
    /// the town is fetched again.
    /// </summary>
    public void SetTaskDataListWithTownChange(long _townsid)
    {
        if (TaskDataListWithTown.ContainsKey(_townsid))
        {
            TaskDataListWithTown.Remove(_townsid);
        }
    }

    /// <summary>
    /// Handler for the across-day event; its arguments are ignored. Expired accepted tasks are
    /// removed first, then every town cache and the abandon count are reset.
    /// </summary>
    public void ClearData(params object[] arg)
    {
        ClearMineTaskData();
        TaskDataListWithTown.Clear();
        HasAandonTaskCount = 0;
    }


    public void ClearMineTaskData()
    {
        var taskList = TaskSystemModel.Inst.TaskList;

        // Walks backwards so RemoveAt does not shift entries not yet visited. It removes City
        // tasks whose EndTime is at or before now, keeping FinishButNotAward ones.
        for (int i = taskList.Count - 1; i >= 0; i--)
        {
            // 注意，这里需要跳过已完成的任务
            if (taskList[i].TaskType == TaskType.City && taskList[i].State != TaskState.FinishButNotAward  && (taskList[i] as TownTaskData).EndTime <= TimeKit.GetSecondTime())
            {
                taskList.RemoveAt(i);
            }
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        // Nulling the static lets Inst build a new model after disposal.
        instance = null;
    }

}
}
