/*
 * Builds the client-side models for timed activities from server Erlang terms (ErlArray) and from
 * config tables. ActivityDataBase.ParseBaseInfo reads the common header, including the
 * start/duration/claim-time tuple, and immediately derives ServerState from the clock. The
 * subclasses' InitActivityInfo and InitActivityUserInfo then fill reward-tier and target lists,
 * and the player's score or state, from per-script layouts chosen by ScriptName. The small row
 * classes (ActivityRankData, exchange, recharge, sign-in) each parse one positional tuple, turning
 * award sub-arrays into AwardData lists through PlayerModel.Inst.ParseAward. Live state, red
 * points and config are looked up through ActivityModel.Inst by sid or script name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HonorCore;
using HonorCore.Config;
using HonorCore.Net.Erl;
using HonorCore.Time;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// 活动通用奖励数据
    /// </summary>
    public class ActivityRankData
    {
        //领取条件
        public int Num0;
        /// <summary>
        /// Both constructors read the same positional layout: two integer thresholds, then a
        /// primary award list and an optional second one.
        /// </summary>
        public int Num1;
        public List<AwardData> PreAwardDataList;
        public List<AwardData> PreAwardDataList2;

        /// <summary>
        /// Server form: the tuple is [num0, num1, awards, optional awards2]. PreAwardDataList2
        /// stays null when the tuple has only three elements.
        /// </summary>
        public ActivityRankData(ErlArray erlArray)
        {
            Num0 = StringUtils.Str2Int(erlArray.Value[0].GetValueString());
            Num1 = StringUtils.Str2Int(erlArray.Value[1].GetValueString());
            PreAwardDataList = PlayerModel.Inst.ParseAward((ErlArray)erlArray.Value[2], 1);
            if (erlArray.Value.Length > 3)
            {
                PreAwardDataList2 = PlayerModel.Inst.ParseAward((ErlArray)erlArray.Value[3], 1);
            }
        }

        /// <summary>
        /// Config form: the first two slots are cast from long to int, and slots 2 and 3 are
        /// AwardConfig ids resolved through ConfigManager rather than inline award terms.
        /// </summary>
        public ActivityRankData(long[] _configArray)
        {
            Num0 = (int)_configArray[0];
            Num1 = (int)_configArray[1];
            PreAwardDataList = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(_configArray[2]).ParseAwardDataList();

            if (_configArray.Length > 3)
            {
                PreAwardDataList2 = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(_configArray[3]).ParseAwardDataList();
            }
        }

    }

    /// <summary>
    /// 掉落通知    文字: PLaying_name + getting + "等级" + low + "到" + hight + "物品" + itemName
    /// </summary>
    public class ActivityDropData
    {
        //排序
        public int Order;
        //掉落类型
        public int Type;
        public int LowLevel;
        public int HightLevel;
        public List<AwardData> PreAwardDataList;

        /// <summary>
        /// The caller supplies order and type; the tuple itself holds only [lowLevel, highLevel,
        /// awards].
        /// </summary>
        public ActivityDropData(int order, int type, ErlArray erlArray)
        {
            Order = order;
            Type = type;
            LowLevel = StringUtils.Str2Int(erlArray.Value[0].GetValueString());
            HightLevel = StringUtils.Str2Int(erlArray.Value[1].GetValueString());
            PreAwardDataList = PlayerModel.Inst.ParseAward((ErlArray)erlArray.Value[2], 1);
        }

    }
    /// <summary>
    /// 兑换活动数据
    /// </summary>
    public class ActivityExchangeData
    {
        public int Sid;
        public List<AwardData> ConditionList;
        public List<List<AwardData>> TargetPreAwardDataList;
        public int Discount;
        public int CurrentCount;
        public int AllCount;

        /// <summary>
        /// Tuple layout: [sid, cost awards, exchange limit, list of target award lists, optional
        /// discount]. CurrentCount is not touched here and keeps its default 0.
        /// </summary>
        public ActivityExchangeData(ErlArray erlArray)
        {
            Sid = StringUtils.Str2Int(erlArray.Value[0].GetValueString());
            ConditionList = PlayerModel.Inst.ParseAward((ErlArray)erlArray.Value[1], 1);
            AllCount = StringUtils.Str2Int(erlArray.Value[2].GetValueString());

            // Each element of slot 3 is its own award list, so TargetPreAwardDataList holds one
            // inner list per target, in server order.
            TargetPreAwardDataList = new List<List<AwardData>>();
            var dlist = (ErlArray)erlArray.Value[3];
            var count = dlist.Value.Length;
            for (int i = 0; i < count; i++)
            {
                var awardList = PlayerModel.Inst.ParseAward((ErlArray)dlist.Value[i], 1);
                TargetPreAwardDataList.Add(awardList);
            }

            // Discount stays 0 when the fifth slot is absent, and a value of 100 is also folded to
            // 0, so both cases read the same to callers.
            if (erlArray.Value.Length > 4)
            {
                Discount = StringUtils.Str2Int(erlArray.Value[4].GetValueString());
                if (Discount == 100)
                {
                    Discount = 0;
                }
            }
        }

    }
    /// <summary>
    /// 累充总额奘
    /// </summary>
    public class TotalActivityRechargeData
    {
        public int Sid;
        public int AllCount;
        public List<AwardData> PreAwardDataList;

        /// <summary>
        /// Defaults to 1. The constructor never sets it, so it is left for other code to update.
        /// </summary>
        public int ItemState = 1;

        public TotalActivityRechargeData(ErlArray erlArray)
        {
            Sid = StringUtils.Str2Int(erlArray.Value[0].GetValueString());
            AllCount = StringUtils.Str2Int(erlArray.Value[1].GetValueString());
            PreAwardDataList = PlayerModel.Inst.ParseAward((ErlArray)erlArray.Value[2], 1);
        }
    }

    /// <summary>
    /// 单冲活动奖励
    /// </summary>
    public class OneActivityRechargeData
    {
        public int Sid;
        public int RMB;
        public int GotTimes;
        public int CurrentCount;
        public int AllCount;
        public List<AwardData> PreAwardDataList;
        public int ItemState = 1;
        /// <summary>
        /// Tuple layout: [sid, rmb, awards, limit]. GotTimes and CurrentCount are not set here and
        /// stay 0.
        /// </summary>
        public OneActivityRechargeData(ErlArray erlArray)
        {
            Sid = StringUtils.Str2Int(erlArray.Value[0].GetValueString());
            RMB = StringUtils.Str2Int(erlArray.Value[1].GetValueString());
            PreAwardDataList = PlayerModel.Inst.ParseAward((ErlArray)erlArray.Value[2], 1);
            AllCount = StringUtils.Str2Int(erlArray.Value[3].GetValueString());
        }
    }
    /// <summary>
    /// 每日充值活动
    /// </summary>
    public class ActivityEveryDayRechargeData
    {
        public int Sid;
        public int AllCount;
        public int State;
        public List<AwardData> OptionalPreAwardDataList;
        public List<AwardData> FixedPreAwardDataList;
        public List<AwardData> ExtraPreAwardDataList;
        /// <summary>
        /// Reads five fixed slots with no length check, so the server tuple must carry all three
        /// award lists; State is not set here.
        /// </summary>
        public ActivityEveryDayRechargeData(ErlArray erlArray)
        {
            Sid = StringUtils.Str2Int(erlArray.Value[0].GetValueString());
            //rmb
            AllCount = StringUtils.Str2Int(erlArray.Value[1].GetValueString());
            OptionalPreAwardDataList = PlayerModel.Inst.ParseAward((ErlArray)erlArray.Value[2], 1);
            FixedPreAwardDataList = PlayerModel.Inst.ParseAward((ErlArray)erlArray.Value[3], 1);
            ExtraPreAwardDataList = PlayerModel.Inst.ParseAward((ErlArray)erlArray.Value[4], 1);
        }
    }
    /// <summary>
    /// 新版每日充值活动
    /// </summary>
    public class ActivityEveryDayTwoRechargeData
    {
        public int Sid;
        public int Current;
        public int AllCount;
        public int State;
        public List<AwardData> FixedPreAwardDataList;
        /// <summary>
        /// Slot 0 is a nested config term whose first settlement entry holds [target amount, fixed
        /// awards]; slot 1 is the player's [current amount, day-of-year value].
        /// </summary>
        public ActivityEveryDayTwoRechargeData(ErlArray erlArray)
        {
            var dic = (ErlArray)erlArray.Value[0];
            var settlementList = (ErlArray)dic.Value[1];
            var settlementConfigArray = (ErlArray)settlementList.Value[0];

            AllCount = StringUtils.Str2Int(settlementConfigArray.Value[0].GetValueString());
            FixedPreAwardDataList = PlayerModel.Inst.ParseAward((ErlArray)settlementConfigArray.Value[1], 1);

            var data = (ErlArray)erlArray.Value[1];
            Current = StringUtils.Str2Int(data.Value[0].GetValueString());

            // State is 0, 1 or 2. When the stored day is earlier than today's DayOfYear, State is
            // 1 if the target is met and 0 otherwise; any other day gives 2. Example: stored day
            // 40, today 41, Current 60, AllCount 50 gives 1; stored day 41 gives 2 whatever the
            // amount.
            if (StringUtils.Str2Int(data.Value[1].GetValueString()) < TimeKit.GetNowDateTime().DayOfYear)
            {
                if (Current >= AllCount)
                {
                    State = 1;
                }
                else
                {
                    State = 0;
                }
            }
            else
            {
                State = 2;
            }
        }
    }

    /// <summary>
    /// 定时签到活动
    /// </summary>
    public class TimeSignInActivityRechargeData
    {
        public int Sid;
        public List<AwardData> PreAwardDataList;
        public eItemstate ItemState = eItemstate.CANNOT;
        /// <summary>
        /// Tuple layout: [sid, awards]. ItemState starts as CANNOT and the constructor does not
        /// change it.
        /// </summary>
        public TimeSignInActivityRechargeData(ErlArray erlArray)
        {
            Sid = StringUtils.Str2Int(erlArray.Value[0].GetValueString());
            PreAwardDataList = PlayerModel.Inst.ParseAward((ErlArray)erlArray.Value[1], 1);
        }
    }

    /// <summary>
    /// 活动基础数据
    /// </summary>
    public class ActivityDataBase
    {
        public int sid;
        public string Icon;
        public string tip;
        /// <summary>
        /// Cache behind IconArray; filled on the first read that finds a non-empty Icon.
        /// </summary>
        private string[] m_iconArray;
        public string tittle;
        public int serialNumber;
        public string activityName;
        public long startTime;
        public long durationTime;
        public long getTime;
        public long getEndTime;
        public string desc;
        public string ScriptName = "";
        public string scriptChildName = "";

        private int m_nTerm;

        /// <summary>
        /// Cache behind Config, keyed by ScriptName + scriptChildName.
        /// </summary>
        private ActivityConfig activityConfig;

        public ActivityShortInfo ActivityShortInfo
        {
            get { return ActivityModel.Inst.GetActivityShortInfoBySid(sid); }
        }

        /// <summary>
        /// A '+'-joined Icon is split into parts; a plain Icon is padded with two empty strings so
        /// indexes 0 to 2 exist. Once built the array is never rebuilt, so later changes to Icon
        /// are not reflected. With an empty Icon it returns null and tries again on the next read.
        /// </summary>
        public string[] IconArray
        {
            get
            {
                if (m_iconArray == null && !string.IsNullOrEmpty(Icon))
                {
                    if (Icon.Contains("+"))
                    {
                        m_iconArray = Icon.Split('+');
                    }
                    else
                    {
                        m_iconArray = new[] { Icon, "", "" };
                    }
                }
                return m_iconArray;
            }
        }

        public int Term
        {
            get { return m_nTerm; }
        }

        public bool Visible { get; private set; }
        public ActivityConfig Config
        {
            get
            {
                // Only a non-null lookup is cached. A null result is looked up again on every
                // read, and a cached value keeps whatever scriptChildName was current at the first
                // successful read.
                return activityConfig ?? (activityConfig = ActivityModel.Inst.GetActivityConfigByScripeType(ScriptName + scriptChildName));
            }
        }
        public int TimeType
        {
            get
            {
                // Falls back to 1 when no config matches the script key.
                var timeType = 1;
                if (Config != null)
                {
                    timeType = Config.TimeType;
                }
                return timeType;
            }
        }


        /// <summary>
        /// Reads the live state from the ActivityShortInfo registered under the same sid, not from
        /// ServerState.
        /// </summary>
        public virtual ActivityState State
        {
            get { return ActivityShortInfo.State; }
        }

        /// <summary>
        /// 服务器下发后计算时间状态
        /// </summary>
        public int ServerState { get; private set; }

        /// <summary>
        /// 服务器下发时计算状态
        /// </summary>
        private void SetServerState()
        {
            // The end is inclusive. With startTime 1000 and durationTime 500, now 999 gives
            // Readying, 1000 and 1500 give OnGoing, and 1501 gives Ended.
            var now = TimeKit.GetNowUnixTime();
            var end = startTime + durationTime;

            if (now < startTime)
            {
                ServerState = (int)ActivityState.Readying;
            }
            else if (now >= startTime && now <= end)
            {
                ServerState = (int)ActivityState.OnGoing;
            }
            else
            {
                ServerState = (int)ActivityState.Ended;
            }
        }

        /// <summary>
        /// Seconds left until startTime + durationTime; goes negative once the activity has ended.
        /// </summary>
        public long GetDurationTimeCountDown()
        {
            var end = startTime + durationTime;
            var now = TimeKit.GetNowUnixTime();
            return end - now;
        }

        /// <summary>
        /// Past the end it shows the red "ended" text. Before the end, Readying shows the time
        /// until start plus a suffix, OnGoing shows the time until end, and any other state leaves
        /// the string empty.
        /// </summary>
        public string DurationTimeCountDownContent
        {
            get
            {
                string content = string.Empty;
                var end = startTime + durationTime;
                var now = TimeKit.GetNowUnixTime();
                var sec = end - now;
                if (sec <= 0)
                {
                    content = ColorTools.HandlerTextAddColor(Color.red, Lang.get("FirstWeek_Activity_End"));
                }
                else
                {
                    if (State.Equals(ActivityState.Readying))
                    {
                        var start = startTime - now;
                        content = TimeUtils.GetTimeChineseDescWithDay(start) + Lang.get("ActivityModel_1");
                    }
                    else if (State.Equals(ActivityState.OnGoing))
                    {
                        content = TimeUtils.GetTimeChineseDescWithDay(sec);
                    }
                }

                return content;
            }
        }

        /// <summary>
        /// Counts down to the claim deadline startTime + getTime + getEndTime, which runs later
        /// than the activity end used above.
        /// </summary>
        public string GetRewardTimeCountDownContent
        {
            get
            {
                string content = string.Empty;
                var end = startTime + getTime + getEndTime;
                var now = TimeKit.GetNowUnixTime();
                var sec = end - now;
                if (sec <= 0)
                {
                    content = ColorTools.HandlerTextAddColor(Color.red, Lang.get("FirstWeek_Activity_End"));
                }
                else
                {
                    content = Lang.get("ActivityModel_17") + TimeUtils.GetTimeFormatForChinese(sec, 4, 4) + Lang.get("ActivityModel_18");
                }

                return content;
            }
        }



        /// <summary>
        /// Uses a strict comparison, so at exactly startTime + durationTime the activity is not yet
        /// over, which matches ServerState's inclusive end.
        /// </summary>
        public bool ActivityOver
        {
            get
            {
                var now = TimeKit.GetNowUnixTime();
                if (now > startTime + durationTime)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The "active_addition" script gets a fixed localized tab label; every other script uses
        /// its server-supplied name.
        /// </summary>
        public string TabName
        {
            get
            {
                if (ScriptName.Equals("active_addition"))
                {
                    return Lang.get("ActivityModel_3");
                }
                return activityName;
            }
        }

        public virtual void ParseBaseInfo(ErlArray erlArray)
        {
            ParseBaseInfoAction(erlArray);
        }

        /// <summary>
        /// Fields are read strictly in order by a running index: sid, icon, title, serial number,
        /// script name, activity name, then a [start, duration, getTime, getEndTime] tuple, then
        /// desc and term. Inserting or removing a server field shifts every later read.
        /// </summary>
        private void ParseBaseInfoAction(ErlArray erlArray)
        {
            int index = 0;
            sid = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
            Icon = erlArray.Value[index++].GetValueString();
            tittle = erlArray.Value[index++].GetValueString();
            serialNumber = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
            ScriptName = erlArray.Value[index++].GetValueString();
            activityName = erlArray.Value[index++].GetValueString();

            var seriationList = erlArray.Value[index++] as ErlArray;
            startTime = StringUtils.Str2Long(seriationList.Value[0].GetValueString());
            durationTime = StringUtils.Str2Long(seriationList.Value[1].GetValueString());
            getTime = StringUtils.Str2Long(seriationList.Value[2].GetValueString());
            getEndTime = StringUtils.Str2Long(seriationList.Value[3].GetValueString());

            desc = erlArray.Value[index++].GetValueString();
            m_nTerm = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());

            // Must run after the time tuple is parsed, because ServerState is computed from
            // startTime and durationTime.
            SetServerState();
        }

        public virtual void InitActivityInfo(ErlArray erlArray)
        {

        }

        public virtual void InitActivityUserInfo(ErlArray erlArray)
        {

        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// True only when a short info exists for this ScriptName, it is not Readying, and its
        /// ShowRedPoint rule fires.
        /// </summary>
        public virtual bool IsShowRedPoint()
        {
            var s = ActivityModel.Inst.GetActivityShortInfoByScriptName(ScriptName);
            if (s != null && s.State != ActivityState.Readying && s.ShowRedPoint)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Copies the display fields from config but leaves the times, Term and ServerState
        /// untouched, so those keep their defaults unless ParseBaseInfo also ran.
        /// </summary>
        public void InitActivity(ActivityConfig config)
        {
            sid = (int)config.id;
            Icon = config.icon;
            tittle = config.tittle;
            activityName = config.name;
            serialNumber = config.serialNumber;
            ScriptName = config.ScripeType;
            desc = config.desc;
            tip = config.Tip;
        }
    }

    /// <summary>
    /// 个人排行数据
    /// </summary>
    public class ActivityDataPersonRank : ActivityDataBase
    {
        //個人累計的值
        public int CurrentScore;
        //排名
        public List<ActivityRankData> ActivityRankAwardList = new List<ActivityRankData>();
        //目标
        public List<ActivityRankData> ActivityTargetDataList = new List<ActivityRankData>();

        /// <summary>
        /// Layout: erlArray[0] is the activity term, its [1] is configArray, and configArray[0] is
        /// the parameter list. The collect scripts and "active_consume_target" take scriptChildName
        /// from param[0]. "active_collect_target_rank" reads ranks from configArray[1] and targets
        /// from configArray[2]. All other scripts treat every param element as a rank row. Every
        /// branch except collect_target_rank reads targets from configArray[1].
        /// </summary>
        public override void InitActivityInfo(ErlArray erlArray)
        {
            base.InitActivityInfo(erlArray);

            // Clearing first means that a repeated init replaces the tiers instead of appending
            // duplicates.
            ActivityRankAwardList.Clear();
            ActivityTargetDataList.Clear();

            var activityArray = (ErlArray)erlArray.Value[0];

            var configArray = (ErlArray)activityArray.Value[1];
            var configParamList = (ErlArray)configArray.Value[0];
            int count = 0;
            if (ScriptName.Equals("active_collect_target") || ScriptName.Equals("active_collect_target_rank"))
            {
                // Set before anything reads Config, because Config caches its first non-null
                // lookup keyed on ScriptName + scriptChildName.
                scriptChildName = configParamList.Value[0].GetValueString();
                if (ScriptName.Equals("active_collect_target"))
                {
                    var activityTargetList = (ErlArray)configArray.Value[1];
                    count = activityTargetList.Value.Length;
                    for (int k = 0; k < count; k++)
                    {
                        ActivityTargetDataList.Add(new ActivityRankData((ErlArray)activityTargetList.Value[k]));
                    }
                }
                else
                {
                    var activityRankList = (ErlArray)configArray.Value[1];
                    count = activityRankList.Value.Length;
                    for (int j = 0; j < count; j++)
                    {
                        ActivityRankAwardList.Add(new ActivityRankData((ErlArray)activityRankList.Value[j]));
                    }

                    var activityTargetList = (ErlArray)configArray.Value[2];
                    count = activityTargetList.Value.Length;
                    for (int j = 0; j < count; j++)
                    {
                        ActivityTargetDataList.Add(new ActivityRankData((ErlArray)activityTargetList.Value[j]));
                    }
                }
            }
            else
            {
                count = 0;
                //收集排行没有组ID
                if (ScriptName.Equals("active_consume_target"))
                {
                    scriptChildName = configParamList.Value[0].GetValueString();
                }
                else
                {
                    count = configParamList.Value.Length;
                    for (int j = 0; j < count; j++)
                    {
                        ActivityRankAwardList.Add(new ActivityRankData((ErlArray)configParamList.Value[j]));
                    }
                }
                var activityTargetList = (ErlArray)configArray.Value[1];
                count = activityTargetList.Value.Length;
                for (int j = 0; j < count; j++)
                {
                    ActivityTargetDataList.Add(new ActivityRankData((ErlArray)activityTargetList.Value[j]));
                }
            }
        }

        /// <summary>
        /// The score is the first element of the sub-array in slot 1; with a shorter term
        /// CurrentScore keeps its previous value.
        /// </summary>
        public override void InitActivityUserInfo(ErlArray erlArray)
        {
            base.InitActivityUserInfo(erlArray);
            if (erlArray.Value.Length > 1)
            {
                var erlArrayActivityUserInfoNum = (ErlArray)erlArray.Value[1];
                CurrentScore = StringUtils.Str2Int(erlArrayActivityUserInfoNum.Value[0].GetValueString());
            }
        }
    }

    /// <summary>
    /// 军团排行数据
    /// </summary>
    public class ActivityDataSociatyRank : ActivityDataBase
    {
        //軍團累計的值
        public int CurrentScore;
        //排名
        public List<ActivityRankData> ActivityRankAwardList = new List<ActivityRankData>();
        //目标
        public List<ActivityRankData> ActivityTargetDataList = new List<ActivityRankData>();

        /// <summary>
        /// "active_corps_level" carries [rank list, target list]; for any other script each element
        /// of configArray is itself a rank row and no targets are read.
        /// </summary>
        public override void InitActivityInfo(ErlArray erlArray)
        {
            base.InitActivityInfo(erlArray);

            ActivityRankAwardList.Clear();
            ActivityTargetDataList.Clear();

            var activityArray = (ErlArray)erlArray.Value[0];

            var configArray = (ErlArray)activityArray.Value[1];

            if (ScriptName.Equals("active_corps_level"))
            {
                var activityRankList = (ErlArray)configArray.Value[0];
                int count = 0;
                count = activityRankList.Value.Length;
                for (int j = 0; j < count; j++)
                {
                    ActivityRankAwardList.Add(new ActivityRankData((ErlArray)activityRankList.Value[j]));
                }

                var activityTargetList = (ErlArray)configArray.Value[1];
                count = activityTargetList.Value.Length;
                for (int k = 0; k < count; k++)
                {
                    ActivityTargetDataList.Add(new ActivityRankData((ErlArray)activityTargetList.Value[k]));
                }
            }
            else
            {
                int count = 0;
                count = configArray.Value.Length;
                for (int j = 0; j < count; j++)
                {
                    ActivityRankAwardList.Add(new ActivityRankData((ErlArray)configArray.Value[j]));
                }
            }
        }

        /// <summary>
        /// Only "active_corps_level" reads a score. Other legion scripts ignore the user info term.
        /// </summary>
        public override void InitActivityUserInfo(ErlArray erlArray)
        {
            base.InitActivityUserInfo(erlArray);
            if (ScriptName.Equals("active_corps_level"))
            {
                if (erlArray.Value.Length > 1)
                {
                    var erlArrayActivityUserInfoNum = (ErlArray)erlArray.Value[1];
                    CurrentScore = StringUtils.Str2Int(erlArrayActivityUserInfoNum.Value[0].GetValueString());
                }
            }
        }
    }

    /// <summary>
    /// 关卡难度数据
    /// </summary>
    public class ActivityDataLevelStarRank : ActivityDataBase
    {
        public int State;

        //排名
        public List<ActivityRankData> ActivityRankAwardList = new List<ActivityRankData>();

        /// <summary>
        /// Here activityArray[1] is the rank list itself, with no nested parameter list.
        /// </summary>
        public override void InitActivityInfo(ErlArray erlArray)
        {
            base.InitActivityInfo(erlArray);

            ActivityRankAwardList.Clear();

            var activityArray = (ErlArray)erlArray.Value[0];
            var activityRankList = (ErlArray)activityArray.Value[1];
            var count = activityRankList.Value.Length;
            for (int j = 0; j < count; j++)
            {
                ActivityRankAwardList.Add(new ActivityRankData((ErlArray)activityRankList.Value[j]));
            }
        }

        /// <summary>
        /// Slot 1 is a single scalar state value, not a sub-array as in the rank classes above.
        /// </summary>
        public override void InitActivityUserInfo(ErlArray erlArray)
        {
            base.InitActivityUserInfo(erlArray);
            if (erlArray.Value.Length > 1)
            {
                var erlActivityUserInfoNum = erlArray.Value[1];
                State = StringUtils.Str2Int(erlActivityUserInfoNum.GetValueString());
            }
        }
    }

    /// <summary>
    /// 主城等级排行数据
    /// </summary>
    public class ActivityDataCityLevelRank : ActivityDataBase
    {
        public int State;

        //排名
        public List<ActivityRankData> ActivityRankAwardList = new List<ActivityRankData>();

        /// <summary>
        /// Same layout as the level-star rank: activityArray[1] holds the rank rows directly.
        /// </summary>
        public override void InitActivityInfo(ErlArray erlArray)
        {
            base.InitActivityInfo(erlArray);

            ActivityRankAwardList.Clear();

            var activityArray = (ErlArray)erlArray.Value[0];
            var activityRankList = (ErlArray)activityArray.Value[1];
            var count = activityRankList.Value.Length;
            for (int j = 0; j < count; j++)
            {
                ActivityRankAwardList.Add(new ActivityRankData((ErlArray)activityRankList.Value[j]));
            }
        }

        /// <summary>
        /// Reads the scalar state from slot 1 when present; otherwise State keeps its previous
        /// value.
        /// </summary>
        public override void InitActivityUserInfo(ErlArray erlArray)
        {
            base.InitActivityUserInfo(erlArray);
            if (erlArray.Value.Length > 1)
            {
                var erlActivityUserInfoNum = erlArray.Value[1];
                State = StringUtils.Str2Int(erlActivityUserInfoNum.GetValueString());
            }
        }
    }
}
