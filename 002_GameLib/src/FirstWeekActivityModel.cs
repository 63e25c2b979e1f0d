/*
 * Keeps the player's first-week activity tasks and half-price goods in sync with the server.
 * InitData parses the server reply into task data and a half-price shop, then ReFreshAllTask
 * recomputes each task the server still holds as unfinished. Newly finished tasks are reported
 * through FirstWeekNet, along with end-of-window progress, and the server's answer moves accepted
 * tasks into the finished-but-not-awarded list that GetTaskAward later empties. The reward checks
 * combine that list with GoodsCanBuyForDay, which reads the shop stored in ShopModel. NeedInit is
 * set by the day-change event and cleared by InitData so callers know when to reload.
 */
using HonorCore.Config;
using UnityEngine;
using System.Collections.Generic;
using HonorCore.Net;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using System;
using DG.Tweening;
using HonorCore.Enent;
using HonorFore.App;

namespace GameLib
{
	public class FirstWeekActivityModel:ModelBase
	{
		private static FirstWeekActivityModel instance;
		/// <summary>
		/// Built on first access; after Dispose clears it, the next access builds a new model,
		/// re-reading configs and registering the day-change handler again.
		/// </summary>
		public static FirstWeekActivityModel Inst
		{
			get
			{
				if (instance == null) 
				{
					instance = new FirstWeekActivityModel ();
				}

				return instance;
			}
		}
     
        private List<FirstWeekActivityConfig> FirstWeekConfigs;

        /// <summary>
        /// Every task from the last InitData in server order; InitData replaces the list rather
        /// than clearing it.
        /// </summary>
        public List<TaskItemData> allTaskDataForServer = new List<TaskItemData>();

        /// <summary>
        /// Subset of tasks whose server state is FinishButNotAward; it drives all the reward checks
        /// below.
        /// </summary>
        private List<TaskItemData> onFinishButNotAwardTaskDatas = new List<TaskItemData>();

        public bool NeedInit = true;

        /// <summary>
        /// SIDs already sent in a SetFinish request whose reply has not arrived, so ReFreshAllTask
        /// does not send them twice.
        /// </summary>
        private List<long> deferentListOnSend = new List<long>();

		public  FirstWeekActivityModel()
		{
            FirstWeekConfigs = new List<FirstWeekActivityConfig>();
            ConfigManager.Instance.GetConfigDic<FirstWeekActivityConfig>(FirstWeekConfigs);

            AppMain.Instance.GlobalEvent.AddEvent(eName.OnAcrossDay, (object[] param) =>
            {
                NeedInit = true;
                return;
            });
        }

        public void InitData(ErlArray arr)
        {
            allTaskDataForServer = new List<TaskItemData>();
            onFinishButNotAwardTaskDatas = new List<TaskItemData>();
            // arr.Value[0] is the task list and arr.Value[1] the half-price shop; each task entry
            // is [sid, progress, state] with an optional fourth progress value.
            ErlArray taskArry = arr.Value[0] as ErlArray;
            for (int i = 0; i < taskArry.Value.Length; i++)
            {
                ErlArray single = taskArry.Value[i] as ErlArray;
                TaskItemData data = new TaskItemData();
                data.SID = StringUtils.Str2Long(single.Value[0].GetValueString());
                data.Step = 0;
                data.ServerProgress = StringUtils.Str2Int(single.Value[1].GetValueString());
                data.StateForServer = (TaskState)StringUtils.Str2Int(single.Value[2].GetValueString());
                if (single.Value.Length > 3)
                {
                    data.ServerProgress2 = StringUtils.Str2Int(single.Value[3].GetValueString());
                }
                data.State = data.StateForServer;

                data.RefreshTaskProgressAndState();
                allTaskDataForServer.Add(data);
                if (TaskState.FinishButNotAward == data.StateForServer)
                {
                    // A finished task is only counted as awaiting reward once it has started.
                    if (data.IsTaskStart())
                    {
                        onFinishButNotAwardTaskDatas.Add(data);
                    }
                }
            }
            // Runs after the list is fully built, so any finish reports cover the whole new task
            // set.
            ReFreshAllTask();

            ShopData shopData = new ShopData(Def.ShopType.HalfPrice);
            shopData.ParseHalfPriceShopData(arr.Value[1] as ErlArray);
            // Overwrites any half-price shop already stored.
            ShopModel.Instance.ShopDic[Def.ShopType.HalfPrice] = shopData;

            NeedInit = false;
        }

        public bool NeedFirstWeekTaskData()
        {
            // True when days since creation fall inside any config's startTime..getAwardEndTime,
            // both ends inclusive. With startTime 1 and getAwardEndTime 7, day 7 is true and day 8
            // is false unless another config covers it.
            int createDay = CommonModel.Inst.GetCreatPlayerPassDay();
            for (int i = 0; i < FirstWeekConfigs.Count; i++)
            {
                FirstWeekActivityConfig config = FirstWeekConfigs[i];
                if (config.startTime <= createDay && config.getAwardEndTime >= createDay)
                {
                    return true;
                }
            }
             return false;
        }

        public void ReFreshAllTask()
        {
            // With no tasks, nothing is sent and no panel refresh event is raised.
            if (allTaskDataForServer == null || allTaskDataForServer.Count <= 0)
            {
                return;
            }
            List<long> toOnServerList = new List<long>();
            List<long> progressList = new List<long>();
            for (int i = 0; i < allTaskDataForServer.Count; i++)
            {
                TaskItemData data = allTaskDataForServer[i];
                if (TaskState.UnFinish == data.StateForServer)
                {
                    data.RefreshTaskProgressAndState();
                    // Once a task's window has ended with no stored final value (ServerProgress2
                    // -1) and zero server progress, the local progress is sent as a flat pair
                    // [sid, value]. Setting ServerProgress2 stops the same pair being sent on the
                    // next refresh.
                    if (data.IsTaskEnd() && data.ServerProgress2 == -1 && data.ServerProgress == 0)
                    {
                        progressList.Add(data.SID);
                        progressList.Add(data.CurrentProgressValue);
                        data.ServerProgress2 = data.CurrentProgressValue;
                    }
                    // Local state differs from the server's, so the task is reported as finished
                    // unless a report is already pending.
                    if (data.State != data.StateForServer)
                    {
                        if (deferentListOnSend.IndexOf(data.SID) == -1)
                        {
                            toOnServerList.Add(data.SID);
                        }
                    }
                }
            }
            if (toOnServerList.Count > 0)
            {
                // Marked pending before the request so refreshes during the round trip skip these
                // SIDs.
                deferentListOnSend.AddRange(toOnServerList);
                GameNetBase.getNet<FirstWeekNet>().SetFinish(toOnServerList, (ErlArray arr)=>
                    {
                        // Every pending SID is cleared on any reply, including SIDs the server did
                        // not return, so those can be sent again on a later refresh.
                        deferentListOnSend.Clear();
                        for (int i = 0; i < arr.Value.Length; i++)
                        {
                            // The reply lists the SIDs the server accepted; each is moved to
                            // FinishButNotAward locally.
                            long sid = StringUtils.Str2Long(arr.Value[i].GetValueString());
                            for (int j = 0; j < allTaskDataForServer.Count; j++)
                            {
                                TaskItemData data = allTaskDataForServer[j];
                                if (data.SID == sid)
                                {
                                    data.StateForServer = TaskState.FinishButNotAward;
                                    data.State = TaskState.FinishButNotAward;
                                    onFinishButNotAwardTaskDatas.Add(data);
                                    break;
                                }
                            }
                        }
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshFirstWeeksTaskPanel);
                });
            }
            else 
            {
                // With nothing to report, the panel refreshes at once instead of after a reply.
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshFirstWeeksTaskPanel);
            }
            if (progressList.Count > 0)
            {
                GameNetBase.getNet<FirstWeekNet>().SetProgress(progressList, (ErlArray arr)=>
                    {
                    });
            }
        }

        /// <summary>
        /// 领取任务奖励
        /// </summary>
        public void GetTaskAward(TaskItemData _data)
        {
            // The SID is narrowed to int for the request; local state changes only in the success
            // callback.
            GameNetBase.getNet<FirstWeekNet>().GetAward((int)_data.SID, () =>
                {
                    _data.StateForServer = TaskState.FinishAndGetAward;
                    _data.State = _data.StateForServer;
                    onFinishButNotAwardTaskDatas.Remove(_data);
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshFirstWeeksTaskPanel);
                });
        }

        /// <summary>
        /// 半价的也算任务完成待领取
        /// </summary>
        public bool HasFinishButNotAwardTask()
        {
            if(!NeedFirstWeekTaskData())
            {
                return false;
            }
            int createDay = CommonModel.Inst.GetCreatPlayerPassDay();
            // Half-price goods count too: days 1 to createDay are checked, so createDay 3 checks
            // days 1, 2 and 3.
            for (int day = 0; day < createDay; day++) 
            {
                if (GoodsCanBuyForDay(day + 1))
                {
                    return true;
                }   
            }
            if (onFinishButNotAwardTaskDatas != null && onFinishButNotAwardTaskDatas.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是否有当前模块任务满足领取奖励的条件
        /// </summary>
        public bool HasFinishButNotAwardTaskForType(ShowPanelType type,int day)
        {
            // The ZheKouQiangGou type stands for the half-price goods rather than tasks.
            if (type != ShowPanelType.ZheKouQiangGou)
            {
                TaskItemData finishData = onFinishButNotAwardTaskDatas.Find((data) =>
                {
                    return data.BaseData.TaskChildType == (int)type;
                });
                return finishData != null;
            }
            else
            {
                return GoodsCanBuyForDay(day);
            }
        }

        /// <summary>
        /// 展示哪些面板是否有可领取奖励
        /// </summary>
        public bool HasFinishButNotAwardTaskForType(int day)
        {
            // Expects a config whose id equals day.
            int[] dayShowTypes = GetConfig(day).ShowPanelTypes;
 
            TaskItemData finishData = onFinishButNotAwardTaskDatas.Find((data) =>
            {
                for (int i = 0; i < dayShowTypes.Length; i++) 
                {
                    if (data.BaseData.TaskChildType == dayShowTypes[i])
                    {
                        return true;
                    }
                }
                return false;
            });
            // A day has something to collect when a finished task matches any of its panel types
            // or its goods can be bought.
            return finishData != null || GoodsCanBuyForDay(day);
        }

        /// <summary>
        /// 判断当天能否购买特定的物品
        /// </summary>
        public bool GoodsCanBuyForDay(int day)
        {
            FirstWeekActivityConfig config = GetConfig(day);
            if (config == null)
            {
                return false;
            }
            // Buyable only when startTime < days since creation <= endTime, a strict lower bound
            // unlike NeedFirstWeekTaskData. With startTime 2 and endTime 4, days 3 and 4 pass and
            // days 2 and 5 do not.
            bool flag =(config.startTime < CommonModel.Inst.GetCreatPlayerPassDay() && !(config.endTime < CommonModel.Inst.GetCreatPlayerPassDay()));
            if (!flag)
            {
                return false;
            }
            // Relies on InitData having stored the half-price shop.
            ShopData data = ShopModel.Instance.ShopDic[Def.ShopType.HalfPrice];
            if (data == null)
            {
                return false;
            }
            return data.IsAbleToBuy(config.goodsId, false);
        }

        /// <summary>
        /// Each entry is [sid, value]; SIDs not in the task list are ignored, and the refresh
        /// afterwards may report newly finished tasks.
        /// </summary>
        public void UpdateProgressForServer(ErlArray arr)
        {
            for (int i = 0; i < arr.Value.Length; i++)
            {
                ErlArray single = arr.Value[i] as ErlArray;
                long sid = StringUtils.Str2Long(single.Value[0].GetValueString());
                int value = StringUtils.Str2Int(single.Value[1].GetValueString());
                for (int j = 0; j < allTaskDataForServer.Count; j++)
                {
                    TaskItemData data = allTaskDataForServer[j];
                    if (data.SID == sid)
                    {
                        data.ServerProgress = value;
                        break;
                    }
                }
            }
            ReFreshAllTask();
        }


        /// <summary>
        /// Config ids are matched against day numbers; returns null when no config has that id.
        /// </summary>
        public FirstWeekActivityConfig GetConfig(long day)
        {
            for (int i = 0; i < FirstWeekConfigs.Count; i++)
            {
                if (FirstWeekConfigs[i].id == day)
                {
                    return FirstWeekConfigs[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 向外提供标题
        /// </summary>
        public List<string> GetTitleList()
        {
            // Titles follow config order, which callers can use as day order.
            List<string> titles = new List<string>();
            for (int i = 0;i<FirstWeekConfigs.Count;i++)
            {
                titles.Add(FirstWeekConfigs[i].title);
            }
            return titles;
        }

        public string GetShowPanelName(ShowPanelType type)
        {
            // The localization key is built from the enum's numeric value.
            return Lang.get("FirstWeek_TypeName" + (int)type);
        }


        /// <summary>
        /// Returns the seconds from now to 00:00 on the date that falls day days after creation,
        /// negative once that moment has passed. Created at 15:00 with day 1, the target is the
        /// next 00:00, and at 20:00 on the creation day the result is 14400.
        /// </summary>
        public int GetNowTimeWithTargetTime(int day)
        {
            int secondsPerDay = 24 * GameUtils.ONE_HOUR_SECOND;
            int createTime = PlayerModel.Inst.createTime;
            DateTime createStart = HonorCore.Time.TimeKit.GetDateTime(createTime + day * secondsPerDay);
            DateTime targetStart = new DateTime(createStart.Year, createStart.Month, createStart.Day);
            DateTime now = HonorCore.Time.TimeKit.GetNowDateTime();
            // Duration drops the sign, which the check below restores.
            TimeSpan timeSpan = targetStart.Subtract(now).Duration();
            int toltalSeconds = (int)timeSpan.TotalSeconds;
            if (targetStart < now)
            {
                toltalSeconds = -toltalSeconds;
            }
            return toltalSeconds;
        }

        public override void Dispose()
        {
            // Only the static reference is cleared, so the next Inst access builds a new model.
            instance = null;
        }
	}
}
