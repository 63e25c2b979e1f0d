using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// City defences (fences, towers ...): how many of each the player has and the one making
    /// queue (a DefensiveWall entry of MSGQuequeManager, its SID the defence being made, its Arg
    /// {count left, whole count}). A defence's level is the wall's level. The server
    /// sends [[[Num, Type], ...] or an error, time or null]; Type is the CityDefenceConfig id.
    /// </summary>
    public class CityDefenceModel : ModelBase
    {
        private static CityDefenceModel _instance;
        public static CityDefenceModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CityDefenceModel();
                }
                return _instance;
            }
        }

        public Dictionary<long, CityDefenceConfig> BaseDataDic = new Dictionary<long, CityDefenceConfig>();
        public Dictionary<long, CityDefenceData> CityDefenceDic = new Dictionary<long, CityDefenceData>();
        /// <summary>
        /// The tab the window opens on.
        /// </summary>
        public CityDefenceTag CurShowTab = CityDefenceTag.CityDefenceUpgrade;
        /// <summary>
        /// A defence to select when the window opens; the window clears it.
        /// </summary>
        public long PreSelectID;

        public CityDefenceModel()
        {
            List<CityDefenceConfig> configs = new List<CityDefenceConfig>();
            ConfigManager.Instance.GetConfigDic(configs);
            foreach (CityDefenceConfig config in configs)
            {
                BaseDataDic[config.id] = config;
                CityDefenceDic[config.id] = new CityDefenceData(config.id);
            }
        }

        /// <summary>
        /// Counts from the server: [[[Num, Type], ...] or an error, time or null].
        /// </summary>
        public void Init(ErlArray array)
        {
            ErlArray list = array != null && array.Value.Length > 0 ? array.Value[0] as ErlArray : null;
            if (list == null)
            {
                return;
            }
            foreach (ErlType item in list.Value)
            {
                ErlArray pair = item as ErlArray;
                if (pair == null || pair.Value.Length < 2)
                {
                    continue;
                }
                long sid = StringUtils.Str2Long(pair.Value[1].GetValueString());
                int num = StringUtils.Str2Int(pair.Value[0].GetValueString());
                if (!CityDefenceDic.ContainsKey(sid))
                {
                    CityDefenceDic[sid] = new CityDefenceData(sid);
                }
                CityDefenceDic[sid].Count = num;
            }
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.CityDefenceView_Upgrade);
        }

        /// <summary>
        /// Called once the queues are read; the making queue is then found through GetQueueData.
        /// </summary>
        public void InitQueue()
        {
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.CityDefenceView_Upgrade);
        }

        public MSGQueueItemData GetQueueData
        {
            get
            {
                List<MSGQueueItemData> list = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.DefensiveWall);
                return list.Count > 0 ? list[0] : null;
            }
        }

        /// <summary>
        /// The defence being made, 0 when none.
        /// </summary>
        public long CurUpgradeId
        {
            get
            {
                MSGQueueItemData data = GetQueueData;
                return data == null ? 0 : data.SID;
            }
        }

        /// <summary>
        /// Time of the whole making queue.
        /// </summary>
        public int UpgradeSumNeedTime
        {
            get
            {
                MSGQueueItemData data = GetQueueData;
                return data == null ? 0 : data.NeedTime;
            }
        }

        public CityDefenceConfig GetConfig(long sid)
        {
            CityDefenceConfig config;
            BaseDataDic.TryGetValue(sid, out config);
            return config ?? ConfigManager.Instance.GetConfigFromDic<CityDefenceConfig>(sid);
        }

        private static int WallLv
        {
            get { return BuildingManager.Inst.GetBuildingLv(BuildingSID.DefensiveWall); }
        }

        private static int ByLv(int[] values, int lv)
        {
            if (values == null || values.Length == 0 || lv <= 0)
            {
                return 0;
            }
            return values[Math.Min(lv, values.Length) - 1];
        }

        /// <summary>
        /// Seconds to make num of a defence at the wall's level, after the making speed bonus.
        /// </summary>
        public int GetUpgradeNeedTime(long sid, int num)
        {
            CityDefenceConfig config = GetConfig(sid);
            if (config == null)
            {
                return 0;
            }
            double time = ByLv(config.time, WallLv) * num;
            double speed = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(10000, AddAttrType.UpgradeSpeed_WeaponMake) / 10000d;
            return (int)Math.Ceiling(time / Math.Max(speed, 1d));
        }

        /// <summary>
        /// Seconds already spent on the unit being made now (one unit takes perUnitTime).
        /// </summary>
        public long GetUpgradeMTime(int perUnitTime)
        {
            MSGQueueItemData data = GetQueueData;
            if (data == null || perUnitTime <= 0)
            {
                return 0;
            }
            long spent = Math.Max(0, TimeKit.GetSecondTime() - data.StartTime);
            return spent % perUnitTime;
        }

        /// <summary>
        /// Rows {item sid, amount} that making num costs; cost rows are {sid, amount for one}.
        /// </summary>
        public long[][] GetUpgradeCost(long sid, int num)
        {
            CityDefenceConfig config = GetConfig(sid);
            if (config == null || config.cost == null)
            {
                return null;
            }
            long[][] ret = new long[config.cost.Length][];
            for (int i = 0; i < config.cost.Length; i++)
            {
                ret[i] = new long[] { StringUtils.Str2Long(config.cost[i][0]), StringUtils.Str2Long(config.cost[i][1]) * num };
            }
            return ret;
        }

        private static long GetOwned(long sid)
        {
            if (Enum.IsDefined(typeof(ResType), (int)sid))
            {
                return PlayerModel.Inst.GetCoinCount((ResType)sid);
            }
            return BagManager.Inst.GetItemDataCountBySid(sid);
        }

        /// <summary>
        /// How many of a defence the owned resources pay for.
        /// </summary>
        public int GetResourceCanBuildNumber(long sid)
        {
            long[][] cost = GetUpgradeCost(sid, 1);
            if (cost == null)
            {
                return 0;
            }
            long can = int.MaxValue;
            foreach (long[] row in cost)
            {
                if (row[1] > 0)
                {
                    can = Math.Min(can, GetOwned(row[0]) / row[1]);
                }
            }
            return (int)can;
        }

        /// <summary>
        /// Diamonds to make num at once: the time and the resources turned into diamonds.
        /// </summary>
        public int GetUpgradeImmediatelyCost(long sid, int num)
        {
            long[][] cost = GetUpgradeCost(sid, num);
            return GameUtils.GetTimeAndResChangeRmb(GetUpgradeNeedTime(sid, num), cost == null ? null : BagManager.Inst.GetItemListForConfig(cost));
        }

        /// <summary>
        /// Starts making num of a defence (type 0), or makes them at once for diamonds (type 1).
        /// </summary>
        public void SendUpgrade(long sid, int num, CallBack callBack)
        {
            Make(sid, num, 0, callBack);
        }

        public void SendUpgradeImmediately(long sid, int num, CallBack callBack)
        {
            Make(sid, num, 1, callBack);
        }

        private void Make(long sid, int num, int type, CallBack callBack)
        {
            if (num <= 0)
            {
                return;
            }
            GameNetBase.getNet<BuildingNet>().MakeDefence((int)sid, num, type, (ErlArray arr) =>
            {
                if (OnMakeReply(arr, sid, type == 0 ? num : 0) && callBack != null)
                {
                    callBack();
                }
            });
        }

        /// <summary>
        /// Finishes the making queue for diamonds.
        /// </summary>
        public void SendGoldUpgradeFinish()
        {
            long sid = CurUpgradeId;
            GameNetBase.getNet<BuildingNet>().OverMakeDefence(1, (ErlArray arr) => OnMakeReply(arr, sid));
        }

        public void SendCancelUpgrade()
        {
            long sid = CurUpgradeId;
            GameNetBase.getNet<BuildingNet>().CancleMakeDefence((ErlArray arr) => OnMakeReply(arr, sid));
        }

        /// <summary>
        /// A reply [result code, [[Num, Type], ...] or an error, start time or null]: code 0 is
        /// success; the counts are taken, and a start time puts the making into the queue (num
        /// made in turn on an idle wall starts one), no start time takes it out.
        /// </summary>
        private bool OnMakeReply(ErlArray arr, long sid, int num = 0)
        {
            if (arr == null || arr.Value.Length < 2 || arr.Value[0].GetValueString() != "0")
            {
                return false;
            }
            long before = CityDefenceDic.ContainsKey(sid) ? CityDefenceDic[sid].Count : 0;
            MSGQueueItemData old = GetQueueData;
            if (old != null)
            {
                MSGQuequeManager.Inst.RemoveFromMSGQueue(old);
            }
            int start = arr.Value.Length > 2 ? StringUtils.Str2Int(arr.Value[2].GetValueString()) : 0;
            if (start > 0 && old == null && num > 0)
            {
                // As the login's queue is read (MSGQuequeManager.ReadCityDefenceQueue): none of num made yet.
                old = new MSGQueueItemData { QueueType = MSGQueueType.DefensiveWall, SID = sid, NeedTime = GetUpgradeNeedTime(sid, num), Arg = new object[] { num, num } };
            }
            if (start > 0 && old != null)
            {
                old.StartTime = start;
                MSGQuequeManager.Inst.AddToMSGQueue(old);
            }
            Init(new ErlArray(new ErlType[] { arr.Value[1] }));
            AppMain.Instance.GlobalEvent.DispatchEvent(CityDefenceMakeType.MakeOver, sid, before);
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.BuildingBubble_DefensiveWall);
            return true;
        }

        public void OpenPanel(CityDefenceTag tag)
        {
            CurShowTab = tag;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.CityDefenceWindow.ToString());
        }

        /// <summary>
        /// Rows (name, value) of a defence's attack, defence and hp at a wall level.
        /// </summary>
        public List<KeyValuePair<string, string>> GetAttrDesc(CityDefenceConfig config, int star)
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            if (config == null)
            {
                return list;
            }
            AddAttr(list, "attack", ByLv(config.attack, star));
            AddAttr(list, "defence", ByLv(config.defence, star));
            AddAttr(list, "hp", ByLv(config.hp, star));
            return list;
        }

        private static void AddAttr(List<KeyValuePair<string, string>> list, string key, int value)
        {
            if (value != 0)
            {
                list.Add(new KeyValuePair<string, string>(Lang.Get(key), value.ToString()));
            }
        }

        /// <summary>
        /// What the wall's next level gives: each defence's new maximum count (with the old one
        /// when isShowOffset).
        /// </summary>
        public List<KeyValuePair<string, string>> GetPromotion(int curLv, bool isShowOffset = true)
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            foreach (CityDefenceConfig config in BaseDataDic.Values)
            {
                int cur = ByLv(config.maxCount, curLv);
                int next = ByLv(config.maxCount, curLv + 1);
                if (next != cur)
                {
                    list.Add(new KeyValuePair<string, string>(config.name, isShowOffset ? cur + "→" + next : next.ToString()));
                }
            }
            return list;
        }

        /// <summary>
        /// A defence's level: the wall's level once the defence is unlocked, else 0.
        /// </summary>
        public int GetLevel(long sid)
        {
            CityDefenceConfig config = GetConfig(sid);
            if (config == null || WallLv < ByLv(config.lvLimit, 1))
            {
                return 0;
            }
            return WallLv;
        }

        /// <summary>
        /// Number of defences at level lv or more.
        /// </summary>
        public int GetReachLVDefenceCount(int lv)
        {
            int count = 0;
            foreach (long sid in BaseDataDic.Keys)
            {
                if (GetLevel(sid) >= lv)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Red point of a defence: nothing is being made, it is unlocked, below its maximum and
        /// the resources pay for one more.
        /// </summary>
        public bool CheckCityDefencrByID(long sid)
        {
            CityDefenceData data;
            if (CurUpgradeId != 0 || !CityDefenceDic.TryGetValue(sid, out data) || GetLevel(sid) <= 0)
            {
                return false;
            }
            return data.Count < data.MaxCount && GetResourceCanBuildNumber(sid) > 0;
        }

        public bool CheckCityDefenceRedPoint()
        {
            foreach (long sid in BaseDataDic.Keys)
            {
                if (CheckCityDefencrByID(sid))
                {
                    return true;
                }
            }
            return false;
        }

        public override void Dispose()
        {
            _instance = null;
        }
    }
}
