using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// 科技模型类: the levels of the researched technologies, the single research queue of the
    /// technology academy, and the research requests.
    /// </summary>
    public class TechnologyModel : ModelBase
    {
        private static TechnologyModel instance;

        public static TechnologyModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TechnologyModel();
                    // A research whose time is up is finished as a normal completion.
                    AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueTimerOver, instance.OnQueueTimerOver);
                }
                return instance;
            }
        }

        /// <summary>
        /// Researched technologies by id; a technology never researched is absent (level 0).
        /// </summary>
        public Dictionary<long, TechnologyData> TechnologyDic = new Dictionary<long, TechnologyData>();

        /// <summary>
        /// Per tree type, the technology ids grouped by the academy level that opens them, lowest
        /// level first.
        /// </summary>
        public Dictionary<TechnologyTreeType, List<KeyValuePair<int, List<long>>>> AllTechnologyIds = new Dictionary<TechnologyTreeType, List<KeyValuePair<int, List<long>>>>();

        /// <summary>
        /// The technology being researched, 0 when the queue is idle.
        /// </summary>
        public long CurUpgradeTechId;

        /// <summary>
        /// Total seconds of the running research.
        /// </summary>
        public int UpgradeSumNeedTime;

        /// <summary>
        /// A technology the tree window selects when it next refreshes, 0 for none.
        /// </summary>
        public long PreSelectID;

        public TechnologyModel()
        {
            long[] sids = ConfigManager.Instance.GetConfigSidDic<TechnologyConfig>();
            for (int i = 0; i < sids.Length; i++)
            {
                TechnologyConfig config = ConfigManager.Instance.GetConfigFromDic<TechnologyConfig>(sids[i]);
                List<KeyValuePair<int, List<long>>> columns;
                if (!AllTechnologyIds.TryGetValue(config.Type, out columns))
                {
                    columns = new List<KeyValuePair<int, List<long>>>();
                    AllTechnologyIds.Add(config.Type, columns);
                }
                int unlockLv = GetUpgradeNeedLv(config, 0);
                int index = columns.FindIndex(c => c.Key == unlockLv);
                if (index < 0)
                {
                    columns.Add(new KeyValuePair<int, List<long>>(unlockLv, new List<long>()));
                    index = columns.Count - 1;
                }
                columns[index].Value.Add(config.id);
            }
            foreach (List<KeyValuePair<int, List<long>>> columns in AllTechnologyIds.Values)
            {
                columns.Sort((a, b) => a.Key.CompareTo(b.Key));
            }
        }

        /// <summary>
        /// Reads the academy's technologies, one [sid, level] pair each.
        /// </summary>
        public void Init(ErlArray data)
        {
            TechnologyDic.Clear();
            if (data == null)
            {
                return;
            }
            for (int i = 0; i < data.Value.Length; i++)
            {
                ErlArray tech = data.Value[i] as ErlArray;
                if (tech == null || tech.Value.Length < 2)
                {
                    continue;
                }
                long sid = StringUtils.Str2Long(tech.Value[0].GetValueString());
                TechnologyDic[sid] = new TechnologyData(sid, StringUtils.Str2Int(tech.Value[1].GetValueString()));
            }
        }

        /// <summary>
        /// Takes the running research from the technology queue read by MSGQuequeManager.
        /// </summary>
        public void InitQueue()
        {
            MSGQueueItemData queue = GetQueueData;
            CurUpgradeTechId = queue == null ? 0 : queue.SID;
            UpgradeSumNeedTime = queue == null ? 0 : queue.NeedTime;
        }

        public MSGQueueItemData GetQueueData
        {
            get
            {
                List<MSGQueueItemData> list = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Technology);
                return list == null || list.Count == 0 ? null : list[0];
            }
        }

        /// <summary>
        /// The academy researches one technology at a time.
        /// </summary>
        public int GetBuildingUpgradeQueueCount()
        {
            return 1;
        }

        public TechnologyConfig GetConfig(long sid)
        {
            return ConfigManager.Instance.GetConfigFromDic<TechnologyConfig>(sid);
        }

        public TechnologyData GetTechnologyData(long sid)
        {
            TechnologyData data;
            if (!TechnologyDic.TryGetValue(sid, out data))
            {
                data = new TechnologyData(sid, 0);
            }
            return data;
        }

        public int GetLevel(long sid)
        {
            TechnologyData data;
            return TechnologyDic.TryGetValue(sid, out data) ? data.Lv : 0;
        }

        public int GetMaxLevel(long sid)
        {
            TechnologyConfig config = GetConfig(sid);
            return config == null ? 0 : config.maxLv;
        }

        public bool IsReachMaxLevel(long sid)
        {
            return GetLevel(sid) >= GetMaxLevel(sid);
        }

        /// <summary>
        /// The number of technologies at level lv or above.
        /// </summary>
        public int GetReachLVTechnologyCount(int lv)
        {
            int count = 0;
            foreach (TechnologyData data in TechnologyDic.Values)
            {
                if (data.Lv >= lv)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// The academy level needed to research level lv + 1; the last entry serves higher levels.
        /// </summary>
        public int GetUpgradeNeedLv(TechnologyConfig config, int lv)
        {
            if (config == null || config.lvLimit == null || config.lvLimit.Length == 0)
            {
                return 0;
            }
            return config.lvLimit[Math.Min(lv, config.lvLimit.Length - 1)];
        }

        /// <summary>
        /// Research seconds from level lv to lv + 1, 0 at the max level.
        /// </summary>
        public int GetUpgradeNeedTime(long sid, int lv)
        {
            TechnologyConfig config = GetConfig(sid);
            if (config == null || config.time == null || lv >= config.time.Length)
            {
                return 0;
            }
            return config.time[lv];
        }

        /// <summary>
        /// The resources that research from level lv to lv + 1 costs.
        /// </summary>
        public List<ItemData> GetUpgradeCost(long sid, int lv)
        {
            List<ItemData> list = new List<ItemData>();
            TechnologyConfig config = GetConfig(sid);
            if (config == null || config.cost == null || lv >= config.cost.Length)
            {
                return list;
            }
            int[][] cost = config.GetCostByLv(lv);
            for (int i = 0; i < cost.Length; i++)
            {
                list.Add(ItemData.GetNewItemData(cost[i][0], null, cost[i][1]));
            }
            return list;
        }

        /// <summary>
        /// Premium currency to research at once: the research time plus the resources missing.
        /// </summary>
        public int GetUpgradeImmediatelyCost(long sid, int lv)
        {
            List<ItemData> lack = new List<ItemData>();
            List<ItemData> cost = GetUpgradeCost(sid, lv);
            for (int i = 0; i < cost.Count; i++)
            {
                if (!PlayerModel.Inst.CheckCoinEnough((ResType)cost[i].sid, cost[i].count, false))
                {
                    int missing = cost[i].count - BagManager.Inst.GetItemDataCountBySid(cost[i].sid);
                    lack.Add(ItemData.GetNewItemData(cost[i].sid, null, missing));
                }
            }
            return GameUtils.GetTimeAndResChangeRmb(GetUpgradeNeedTime(sid, lv), lack);
        }

        /// <summary>
        /// The description of the technology's levels, or its plain description.
        /// </summary>
        public string GetUpgradeDesc(TechnologyConfig config, int lv)
        {
            if (config == null)
            {
                return "";
            }
            return string.IsNullOrEmpty(config.lvDesc) ? config.desc : config.lvDesc;
        }

        /// <summary>
        /// Seconds left of the running research, 0 when idle.
        /// </summary>
        public int GetUpgradeRemainTime()
        {
            MSGQueueItemData queue = GetQueueData;
            return queue == null ? 0 : Math.Max(queue.LeftTime, 0);
        }

        /// <summary>
        /// Whether the technology can be researched: checkPre asks for every preceding
        /// technology at its needed level, checkBuildingLv for the academy level of the next level.
        /// </summary>
        public bool CheckTechUnlock(int sid, bool checkPre = true, bool checkBuildingLv = false)
        {
            TechnologyConfig config = GetConfig(sid);
            if (config == null)
            {
                return false;
            }
            if (checkPre && config.lastTechIds != null)
            {
                for (int i = 0; i < config.lastTechIds.Length; i++)
                {
                    int[] pre = config.lastTechIds[i];
                    int needLv = pre.Length > 1 ? pre[1] : 1;
                    if (GetLevel(pre[0]) < needLv)
                    {
                        return false;
                    }
                }
            }
            if (checkBuildingLv && BuildingManager.Inst.GetBuildingLv(BuildingSID.TechnologyAcademy) < GetUpgradeNeedLv(config, GetLevel(sid)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The technologies of the queue window: the researching one first, then the ones that can
        /// be researched now, then the rest below their max level, each by id.
        /// </summary>
        public List<TechnologyData> SortData()
        {
            List<TechnologyData> list = new List<TechnologyData>();
            foreach (List<KeyValuePair<int, List<long>>> columns in AllTechnologyIds.Values)
            {
                foreach (KeyValuePair<int, List<long>> column in columns)
                {
                    foreach (long sid in column.Value)
                    {
                        if (!IsReachMaxLevel(sid) && CheckTechUnlock((int)sid))
                        {
                            list.Add(GetTechnologyData(sid));
                        }
                    }
                }
            }
            Func<TechnologyData, int> rank = d => d.IsInUpgrade() ? 0 : CheckTechUnlock((int)d.Sid, false, true) ? 1 : 2;
            list.Sort((a, b) => rank(a) != rank(b) ? rank(a).CompareTo(rank(b)) : a.Sid.CompareTo(b.Sid));
            return list;
        }

        /// <summary>
        /// The academy upgrade shows how many technology levels its level opens.
        /// </summary>
        public List<KeyValuePair<string, string>> GetPromotion(int lv, bool isShowOffset = true)
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            list.Add(new KeyValuePair<string, string>(Lang.get("BuildingUpgrade_TechnologyDisplay_1"),
                isShowOffset ? string.Format("+{0}", GetOpenLevelCount(lv + 1) - GetOpenLevelCount(lv)) : GetOpenLevelCount(lv).ToString()));
            return list;
        }

        private int GetOpenLevelCount(int buildingLv)
        {
            int count = 0;
            long[] sids = ConfigManager.Instance.GetConfigSidDic<TechnologyConfig>();
            for (int i = 0; i < sids.Length; i++)
            {
                TechnologyConfig config = GetConfig(sids[i]);
                for (int lv = 0; lv < config.maxLv; lv++)
                {
                    if (GetUpgradeNeedLv(config, lv) <= buildingLv)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Starts a timed research when the queue is idle and every condition and cost is met.
        /// </summary>
        public void SendUpgrade(long sid)
        {
            if (!CanStartUpgrade(sid))
            {
                return;
            }
            List<ItemData> cost = GetUpgradeCost(sid, GetLevel(sid));
            for (int i = 0; i < cost.Count; i++)
            {
                if (!PlayerModel.Inst.CheckCoinEnough((ResType)cost[i].sid, cost[i].count, true))
                {
                    return;
                }
            }
            BuildingManager.Inst.StartDevelopment((long)BuildingSID.TechnologyAcademy, sid, BuildingDevelopmentType.Normal, (techSid, startTime, endTime) =>
            {
                UseCost(cost);
                MSGQueueItemData queue = new MSGQueueItemData(MSGQueueType.Technology, techSid, startTime, endTime - startTime);
                queue.DisplayTitle = Lang.get("MSGQueue_" + MSGQueueType.Technology.ToString());
                MSGQuequeManager.Inst.AddToMSGQueue(queue);
                CurUpgradeTechId = techSid;
                UpgradeSumNeedTime = endTime - startTime;
                AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.TechnologyView_Upgrade, techSid);
                AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.BuildingBubble_Technology);
            });
        }

        /// <summary>
        /// Researches a level at once for premium currency, which also pays for missing resources.
        /// </summary>
        public void SendUpgradeImmediately(long sid)
        {
            if (!CanStartUpgrade(sid))
            {
                return;
            }
            int lv = GetLevel(sid);
            int rmb = GetUpgradeImmediatelyCost(sid, lv);
            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, rmb, true))
            {
                return;
            }
            List<ItemData> cost = GetUpgradeCost(sid, lv);
            BuildingManager.Inst.StartDevelopment((long)BuildingSID.TechnologyAcademy, sid, BuildingDevelopmentType.UseGold, (techSid, startTime, endTime) =>
            {
                UseCost(cost);
                PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, rmb);
                LevelUp(techSid);
            });
        }

        /// <summary>
        /// Finishes the running research for premium currency; the callback gets whether it did.
        /// </summary>
        public void SendGoldUpgradeFinish(CallBack<bool> callBack = null)
        {
            FinishUpgrade(BuildingDevelopmentType.UseGold, callBack);
        }

        /// <summary>
        /// Cancels the running research; the server returns the resources.
        /// </summary>
        public void SendCancelUpgrade()
        {
            if (CurUpgradeTechId == 0)
            {
                return;
            }
            MSGQuequeManager.Inst.CancleQueue(MSGQueueType.Technology, CurUpgradeTechId, -1, () =>
            {
                CurUpgradeTechId = 0;
                UpgradeSumNeedTime = 0;
                AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.TechnologyView_Upgrade, 0L);
                AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.BuildingBubble_Technology);
            });
        }

        private bool CanStartUpgrade(long sid)
        {
            if (CurUpgradeTechId != 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Technology_Queue", 1));
                return false;
            }
            if (IsReachMaxLevel(sid) || !CheckTechUnlock((int)sid, true, true))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Common_UnActive"));
                return false;
            }
            return true;
        }

        private void UseCost(List<ItemData> cost)
        {
            for (int i = 0; i < cost.Count; i++)
            {
                PlayerModel.Inst.UseCoinResource((ResType)cost[i].sid, cost[i].count);
            }
        }

        private void FinishUpgrade(BuildingDevelopmentType type, CallBack<bool> callBack)
        {
            long sid = CurUpgradeTechId;
            if (sid == 0)
            {
                if (callBack != null)
                {
                    callBack(false);
                }
                return;
            }
            BuildingManager.Inst.FinishDevelopment((long)BuildingSID.TechnologyAcademy, sid, type, (buildingSid, techSid, costRmb) =>
            {
                if (type == BuildingDevelopmentType.UseGold)
                {
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, costRmb);
                }
                MSGQuequeManager.Inst.RemoveFromMSGQueue(sid, MSGQueueType.Technology);
                CurUpgradeTechId = 0;
                UpgradeSumNeedTime = 0;
                LevelUp(sid);
                if (callBack != null)
                {
                    callBack(true);
                }
            });
        }

        private void LevelUp(long sid)
        {
            TechnologyData data;
            if (!TechnologyDic.TryGetValue(sid, out data))
            {
                data = new TechnologyData(sid, 0);
                TechnologyDic.Add(sid, data);
            }
            data.UpLevel();
            PopViewManager.Instance.ShowFloatView(Lang.get("MSGQueue_SDKPUSHTip6_2", data.Config.name));
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.TechnologyView_Upgrade, sid);
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.BuildingBubble_Technology);
        }

        private void OnQueueTimerOver(params object[] args)
        {
            if ((MSGQueueType)args[0] == MSGQueueType.Technology)
            {
                FinishUpgrade(BuildingDevelopmentType.Normal, null);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueTimerOver, OnQueueTimerOver);
            instance = null;
        }
    }
}
