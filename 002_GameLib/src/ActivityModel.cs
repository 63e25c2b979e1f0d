/*
 * Keeps two lists for the activity windows: short infos sorted by serialNumber, and detail data
 * objects, at most one per sid. Short infos come from the login data or the server through
 * GetActivityShortInfoFromNet, and server pushes then add, replace, delete or invalidate them,
 * each sending a global event. Detail data arrives per script; AddActivityData builds the subclass
 * named by the entry's base info, disposes any older object with the same sid, then feeds it the
 * activity and player info. Replacing or deleting a short info also drops its detail data, and a
 * score update clears AccessedNet so the detail is asked for again. Dispose releases the detail
 * objects and the timer and drops the singleton.
 */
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
    /// The activities the server runs. Each has a short info (ActivityShortInfo, from the login
    /// data, /game/active_port/get_short_actives and the send_active push) and, once a window
    /// asked /game/active_port/get_active_by_mod for its script, its detail data: a list of
    /// [base info, activity info, player info] read by the ActivityDataBase subclass of the
    /// script. Sociaty activities come with the sociaty data in the same form.
    /// </summary>
    public class ActivityModel : ModelBase
    {
        /// <summary>
        /// Built lazily on first access; Dispose sets it back to null, so Inst after a Dispose
        /// gives a fresh, empty model.
        /// </summary>
        private static ActivityModel _instance;
        public static ActivityModel Inst
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ActivityModel();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The reward-the-troops rows (RewardTheTroopsActivityConfig ids) already taken today.
        /// </summary>
        public List<int> RewardTheTroopsList = new List<int>();

        /// <summary>
        /// ParseShortInfos and AddActivity re-sort by serialNumber; ModifyActivity replaces in
        /// place or appends at the end without sorting.
        /// </summary>
        private List<ActivityShortInfo> m_ShortInfos = new List<ActivityShortInfo>();
        /// <summary>
        /// AddActivityData removes any entry with the same sid before adding, so a sid appears here
        /// at most once.
        /// </summary>
        private List<ActivityDataBase> m_Activities = new List<ActivityDataBase>();
        /// <summary>
        /// Loaded from ConfigManager on the first GetActivityConfigByScripeType call and kept for
        /// the model's life.
        /// </summary>
        private List<ActivityConfig> m_Configs;

        #region 简要信息
        /// <summary>
        /// Reads the short infos: from data when given (the login data), else from the server.
        /// </summary>
        public void GetActivityShortInfoFromNet(CallBack callBack, ErlArray data = null, bool fromNet = true)
        {
            // With data given, or fromNet false, the list is rebuilt at once and the callback runs
            // before this method returns; null data with fromNet false just empties the list.
            if (data != null || !fromNet)
            {
                ParseShortInfos(data);
                if (callBack != null)
                {
                    callBack();
                }
                return;
            }
            // Otherwise the callback runs only after the server reply has been parsed.
            GameNetBase.getNet<ActivityNet>().GetShortActivityInfo(arr =>
            {
                ParseShortInfos(arr);
                if (callBack != null)
                {
                    callBack();
                }
            });
        }

        private void ParseShortInfos(ErlArray array)
        {
            // Clearing first means a null array leaves no short infos; items that are not arrays
            // are skipped.
            m_ShortInfos.Clear();
            if (array == null)
            {
                return;
            }
            foreach (ErlType item in array.Value)
            {
                if (item is ErlArray)
                {
                    m_ShortInfos.Add(new ActivityShortInfo((ErlArray)item));
                }
            }
            // List.Sort is not stable, so infos with equal serial numbers can change their
            // relative order on each sort.
            m_ShortInfos.Sort((a, b) => a.serialNumber.CompareTo(b.serialNumber));
        }

        /// <summary>
        /// The short infos of the visible activities, in serial number order.
        /// </summary>
        public List<ActivityShortInfo> GetShowActivityShortInfos()
        {
            // Infos with no config are shown; only a config with visible equal to 0 hides one.
            return m_ShortInfos.FindAll(s => s.Config == null || s.Config.visible != 0);
        }

        public ActivityShortInfo GetActivityShortInfoBySid(int sid)
        {
            return m_ShortInfos.Find(s => s.sid == sid);
        }

        public ActivityShortInfo GetActivityShortInfoByScriptName(string scriptName)
        {
            return m_ShortInfos.Find(s => s.scriptName == scriptName);
        }

        /// <summary>
        /// Whether a pushed short info is new (0) or one the client has (2).
        /// </summary>
        public int JudgeActivity(ErlArray data)
        {
            // The push's first element is the sid, parsed from its string form.
            int sid = StringUtils.Str2Int(data.Value[0].GetValueString());
            return GetActivityShortInfoBySid(sid) == null ? 0 : 2;
        }

        public void AddActivity(ErlArray data)
        {
            // There is no sid check here, so adding a sid already present leaves two short infos
            // with it.
            m_ShortInfos.Add(new ActivityShortInfo(data));
            m_ShortInfos.Sort((a, b) => a.serialNumber.CompareTo(b.serialNumber));
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.AddActivity);
        }

        /// <summary>
        /// A pushed short info replaces the old one; the detail data is asked for again when next
        /// shown.
        /// </summary>
        public void ModifyActivity(ErlArray data)
        {
            ActivityShortInfo info = new ActivityShortInfo(data);
            int index = m_ShortInfos.FindIndex(s => s.sid == info.sid);
            if (index >= 0)
            {
                // Replacing in place keeps the old position even when the new serialNumber
                // differs.
                m_ShortInfos[index] = info;
            }
            else
            {
                m_ShortInfos.Add(info);
            }
            // After this, GetActivityBySid gives null for the sid until its script's detail is
            // fetched again.
            m_Activities.RemoveAll(a => a.sid == info.sid);
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.ModifyActivity, info.sid);
        }

        public void DeletActivity(int sid)
        {
            m_ShortInfos.RemoveAll(s => s.sid == sid);
            // FindAll makes a copy, so disposing the objects does not disturb the removal from
            // m_Activities that follows.
            foreach (ActivityDataBase data in m_Activities.FindAll(a => a.sid == sid))
            {
                data.Dispose();
            }
            m_Activities.RemoveAll(a => a.sid == sid);
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.DeletActivity, sid);
        }

        /// <summary>
        /// A score change ([activity sid, ...]): the activity's data is asked for again when next
        /// shown.
        /// </summary>
        public void ActivitySocreUpdate(ErlArray data)
        {
            int sid = StringUtils.Str2Int(data.Value[0].GetValueString());
            ActivityShortInfo info = GetActivityShortInfoBySid(sid);
            if (info != null)
            {
                // An unknown sid changes nothing here, but the score event is still sent with it.
                info.AccessedNet = false;
            }
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.ActivityScoreUpdate, sid);
        }
        #endregion

        #region 详细数据
        public ActivityConfig GetActivityConfigByScripeType(string scriptType)
        {
            if (m_Configs == null)
            {
                m_Configs = new List<ActivityConfig>();
                ConfigManager.Instance.GetConfigDic(m_Configs);
            }
            // Matches the type and child type joined together: type "x" with child "y" matches
            // "xy", and an empty child type matches "x" alone.
            return m_Configs.Find(c => c.ScripeType + c.ScripeChildType == scriptType);
        }

        /// <summary>
        /// Asks the server for the activities of a script and keeps their detail data.
        /// </summary>
        public void GetActivityDetailInfoByScriptNameFromNet(string scriptName, CallBack callBack, string scriptChildName = "")
        {
            // The request names script plus child, but the removal below matches the script name
            // only, so every activity of that script is dropped before the reply's entries are
            // added.
            GameNetBase.getNet<ActivityNet>().GetActivityInfoByMod(scriptName + scriptChildName, arr =>
            {
                m_Activities.RemoveAll(a => a.ScriptName == scriptName);
                if (arr != null)
                {
                    foreach (ErlType item in arr.Value)
                    {
                        AddActivityData(item as ErlArray);
                    }
                }
                // Marked as fetched even when the reply is null, so a null reply leaves the script
                // with no detail data until its infos are invalidated.
                foreach (ActivityShortInfo info in m_ShortInfos.FindAll(s => s.scriptName == scriptName))
                {
                    info.AccessedNet = true;
                }
                if (callBack != null)
                {
                    callBack();
                }
            });
        }

        /// <summary>
        /// A sociaty activity from the sociaty data, in the detail form.
        /// </summary>
        public void AddSociatyActivity(ErlArray data)
        {
            AddActivityData(data);
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyActivty);
        }

        private void AddActivityData(ErlArray entry)
        {
            // Entries with fewer than two elements, and items that are not arrays (null after the
            // cast), are skipped.
            if (entry == null || entry.Value.Length < 2)
            {
                return;
            }
            ErlArray baseInfo = entry.Value[0] as ErlArray;
            // The base info's fifth element names the script; ParseBaseInfo must run before the
            // duplicate check because it sets the sid used there.
            ActivityDataBase data = CreateData(baseInfo.Value[4].GetValueString());
            data.ParseBaseInfo(baseInfo);
            // Older data for the sid is disposed and removed, keeping one object per sid.
            foreach (ActivityDataBase old in m_Activities.FindAll(a => a.sid == data.sid))
            {
                old.Dispose();
            }
            m_Activities.RemoveAll(a => a.sid == data.sid);
            m_Activities.Add(data);
            data.InitActivityInfo(entry.Value[1] as ErlArray);
            // The player info is optional: it is read only when the entry has a third element.
            if (entry.Value.Length > 2)
            {
                data.InitActivityUserInfo(entry.Value[2] as ErlArray);
            }
        }

        /// <summary>
        /// The data class that reads a script's activities.
        /// </summary>
        private static ActivityDataBase CreateData(string scriptName)
        {
            // The three corps rank scripts share ActivityDataSociatyRank, and any name not listed
            // falls to ActivityDataPersonRank.
            switch (scriptName)
            {
                case Def.ActivityScriptName_active_addition: return new ActivityDataBuff();
                case Def.ActivityScriptName_active_monster_drop: return new ActivityMonsterDrop();
                case Def.ActivityScriptName_active_duplicate_drop: return new ActivityDuplicateDrop();
                case Def.ActivityScriptName_active_exchange: return new ActivityExchange();
                case Def.ActivityScriptName_active_total_cash: return new ActivityTotalRecharge();
                case Def.ActivityScriptName_active_one_cash: return new ActivityOneRecharge();
                case Def.ActivityScriptName_active_everday_cash: return new ActivityEveryDayRecharge();
                case Def.ActivityScriptName_active_everday_cash_two: return new ActivityEveryDayTwoRecharge();
                case Def.ActivityScriptName_active_sign_in: return new TimeSignInActivityData();
                case Def.ActivityScriptName_active_palace_treasure: return new ActivityDataPalaceTreasure();
                case Def.ActivityScriptName_active_corps_boss: return new ActivityDataSociatyMapBoss();
                case Def.ActivityScriptName_active_DarkSoul: return new ActivitySociatyData_DarkSoul();
                case Def.ActivityScriptName_active_cash_award: return new ActivityData_TimeLimitGift();
                case Def.ActivityScriptName_active_corps_town_rank:
                case Def.ActivityScriptName_active_corps_level:
                case Def.ActivityScriptName_active_corps_town_score: return new ActivityDataSociatyRank();
                case Def.ActivityScriptName_active_duplicate_star_rank: return new ActivityDataLevelStarRank();
                case Def.ActivityScriptName_active_castle_rank: return new ActivityDataCityLevelRank();
                default: return new ActivityDataPersonRank();
            }
        }

        public ActivityDataBase GetActivityBySid(int sid)
        {
            return m_Activities.Find(a => a.sid == sid);
        }

        public T GetActivityDetailDataBySid<T>(int sid) where T : ActivityDataBase
        {
            return GetActivityBySid(sid) as T;
        }

        public ActivityDataBase GetActivityByScriptName(string scriptName)
        {
            return m_Activities.Find(a => a.ScriptName == scriptName);
        }

        public List<T> GetActivityListByType<T>(string scriptName) where T : ActivityDataBase
        {
            List<T> list = new List<T>();
            foreach (ActivityDataBase data in m_Activities)
            {
                if (data.ScriptName == scriptName && data is T)
                {
                    list.Add((T)data);
                }
            }
            return list;
        }

        /// <summary>
        /// The running bonus activity of a kind ("monster_drop_add", ...), or null.
        /// </summary>
        public ActivityDataBuff GetTheAdditionActivity(string type)
        {
            // Both ends of the window are inclusive: with startTime 1000 and durationTime 60,
            // times 1000 through 1060 count as running.
            long now = TimeKit.GetNowUnixTime();
            // When several bonus activities of the type are running, the first in list order is
            // returned.
            foreach (ActivityDataBuff data in GetActivityListByType<ActivityDataBuff>(Def.ActivityScriptName_active_addition))
            {
                if (data.Type == type && now >= data.startTime && now <= data.startTime + data.durationTime)
                {
                    return data;
                }
            }
            return null;
        }

        public bool IsAdditionActivityOpen(string type)
        {
            return GetTheAdditionActivity(type) != null;
        }
        #endregion

        #region 黑暗勇士
        private ActivitySociatyData_DarkSoul DarkSoulData
        {
            get { return GetActivityByScriptName(Def.ActivityScriptName_active_DarkSoul) as ActivitySociatyData_DarkSoul; }
        }

        /// <summary>
        /// The dark soul army's award boxes: for a kill, the boxes of the rank's bracket
        /// (KillAwardSid rows {from rank, to rank, award}); otherwise the extra boxes
        /// (ExtralAwardSid).
        /// </summary>
        public List<AwardData> GetDarkSoulAwardBoxNum(bool isKill, int rank = 0)
        {
            ActivitySociatyData_DarkSoul data = DarkSoulData;
            if (data == null || data.DarkSoulConfig == null)
            {
                return new List<AwardData>();
            }
            // The extra award is the default; a kill replaces it with the bracket's award.
            long awardId = data.DarkSoulConfig.ExtralAwardSid;
            if (isKill)
            {
                // Reset so that a rank outside every bracket gives an empty list. With rows
                // {1,3,A} and {4,10,B}, rank 5 gives B and rank 11 gives nothing; rows shorter
                // than three values are skipped.
                awardId = 0;
                foreach (long[] row in data.DarkSoulConfig.KillAwardSid)
                {
                    if (row.Length > 2 && rank >= row[0] && rank <= row[1])
                    {
                        awardId = row[2];
                        break;
                    }
                }
            }
            // An award id of 0, or one with no AwardConfig, gives an empty list rather than null.
            AwardConfig award = awardId == 0 ? null : ConfigManager.Instance.GetConfigFromDic<AwardConfig>(awardId);
            return award == null ? new List<AwardData>() : award.ParseAwardDataList();
        }

        /// <summary>
        /// The sociaty's dark soul attack ranking; the first entry is the player (or null).
        /// </summary>
        public void GetDarkSoulAttackRankData(string sociatyUid, CallBack<List<RankData>> callBack)
        {
            GameNetBase.getNet<ActivityNet>().GetDarkSoulRankData(sociatyUid, arr =>
            {
                // Parsing, including placing the player first, is done by RankModel; the callback
                // gets whatever list it returns.
                List<RankData> list = RankModel.Inst.ParseDarkSoulRankData(arr);
                if (callBack != null)
                {
                    callBack(list);
                }
            });
        }
        #endregion

        /// <summary>
        /// Re-checks the reward-the-troops red point once a minute.
        /// </summary>
        public void ReawrdTheTroopsTimer()
        {
            // Removing first keeps repeated calls from registering the handler twice.
            TimerManager.RemoveTimer(OnRewardTheTroopsTimer);
            TimerManager.AddTimer(60f, OnRewardTheTroopsTimer);
        }

        private void OnRewardTheTroopsTimer()
        {
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.RewardTheTroopsRedPoint);
        }

        public override void Dispose()
        {
            TimerManager.RemoveTimer(OnRewardTheTroopsTimer);
            foreach (ActivityDataBase data in m_Activities)
            {
                data.Dispose();
            }
            // The lists are not cleared, but dropping _instance means the next Inst starts from
            // empty ones.
            _instance = null;
        }
    }
}
