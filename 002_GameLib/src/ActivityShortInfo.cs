/*
 * Holds the lightweight per-activity summary used for lists, countdowns and red points, built from
 * a short server term, from a full ActivityDataBase, or from explicit arguments. State is computed
 * on each read from the clock and the start/duration times, except for "active_darkSoulAttack",
 * which derives its phase from the weekday in its config and from ActivitySociatyData_DarkSoul.
 * GetLeftTimeCountDown and GetLeftTimeCountDownDes pair up to build the countdown text for that
 * phase. The red point combines a server or initial flag with a term number persisted through
 * PlayerPrefsManager: setting AccessedNet to true stores the current term, clears the initial flag
 * and dispatches ActivityRedPointUpdate, so the point stays off until a higher term arrives.
 */
using System;
using HonorCore.Config;
using HonorCore.Net.Erl;
using HonorCore.Time;
using UnityEngine;

namespace GameLib
{
    public class ActivityShortInfo
    {
        #region 基础属性

        public int sid
        {
            get { return m_sid; }
            set { m_sid = value; }
        }

        private int m_sid;

        public string scriptName = "";
        public string scriptChildName = "";
        public string Desc = string.Empty;
        public string Icon;
        public int serialNumber;

        private string[] m_iconArray;

        /// <summary>
        /// A '+'-joined icon is split; a single icon is padded to three entries. The array is
        /// cached after the first non-empty read.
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

        public bool Visible { get; private set; }

        public long startTime;
        public long durationTime;
        public long getTime;
        public long getEndTime;

        /// <summary>
        ///  下发TIP
        /// </summary>
        public string tip
        {
            get
            {
                if (Config != null)
                {
                    return Config.Tip;
                }
                return null;
            }
        }
        #endregion

        #region 特殊逻辑

        private bool m_bAccessedNet;

        /// <summary>
        ///  是否已请求过网络数据
        /// </summary>
        public bool AccessedNet
        {
            get { return m_bAccessedNet; }
            // Only a true value has side effects, so the constructors' assignments of false store
            // nothing and dispatch nothing.
            set
            {
                m_bAccessedNet = value;
                if (m_bAccessedNet)
                {
                    m_bInitShowRedPoint = false;
                    PlayerPrefsManager.Instance.SetActivtyGetDataTerm(scriptName, m_sid, m_nTerm);
                    Main.Inst.GlobalEvent.DispatchEvent(eName.ActivityRedPointUpdate, scriptName);
                }
            }
        }

        private ActivityConfig activityConfig;

        public ActivityConfig Config
        {
            get
            {
                // A null lookup is not cached and is retried on each read.
                return activityConfig ?? (activityConfig = ActivityModel.Inst.GetActivityConfigByScripeType(scriptName + scriptChildName));
            }
        }

        public ActivityState State
        {
            get
            {

                // This phase logic compares the weekday number (Sunday = 0) with Config.StartTime.
                // An unexpired DarkSoulArmyEndTime wins first. On the start day the result depends
                // on whether the activity already opened this week and how it ended. On any other
                // day the result is Readying.
                if (scriptName == "active_darkSoulAttack")
                {
                    var data = ActivityModel.Inst.GetActivityByScriptName(scriptName) as ActivitySociatyData_DarkSoul;
                    if (TimeKit.GetSecondTime() < data.DarkSoulArmyEndTime)
                    {
                        return ActivityState.AttackingBoss;
                    }
                    if ((int)TimeKit.GetNowDateTime().DayOfWeek == Config.StartTime)
                    {
                        if (data.IsOpenedActivityCurWeek)
                        {
                            if (data.IsKilledLast)
                            {
                                return ActivityState.BossDead;
                            }
                            return ActivityState.BossRunAway;
                        }
                        return ActivityState.OnGoing;
                    }
                    return ActivityState.Readying;
                }

                // The end is inclusive: now equal to startTime + durationTime still counts as
                // OnGoing.
                var now = TimeKit.GetNowUnixTime();
                var end = startTime + durationTime;

                if (now < startTime)
                {
                    return ActivityState.Readying;
                }
                if (now >= startTime && now <= end)
                {
                    return ActivityState.OnGoing;
                }
                return ActivityState.Ended;

            }
        }

        public long GetLeftTimeCountDown()
        {
            if (scriptName == "active_darkSoulAttack")
            {
                switch (State)
                {
                    case ActivityState.Readying:
                    case ActivityState.BossDead:
                    case ActivityState.BossRunAway:
                        return TimeUtils.GetSecondsDistanceWeek(TimeKit.GetNowUnixTime(), (DayOfWeek)Config.StartTime);
                    case ActivityState.OnGoing:
                        // The dark-soul activity lasts one day, so the countdown targets the
                        // following weekday. A StartTime of 6 (Saturday) wraps to Sunday (0),
                        // because adding 1 would leave the 0 to 6 DayOfWeek range.
                        DayOfWeek endDay;
                        if (Config.StartTime == 6)
                        {
                            endDay = DayOfWeek.Sunday;
                        }
                        else
                        {
                            endDay = (DayOfWeek)Config.StartTime + 1;
                        }
                        return TimeUtils.GetSecondsDistanceWeek(TimeKit.GetNowUnixTime(), endDay);
                    case ActivityState.AttackingBoss:
                        var data = ActivityModel.Inst.GetActivityByScriptName("active_darkSoulAttack") as ActivitySociatyData_DarkSoul;
                        // Measured with GetSecondTime, the same clock that State uses to compare
                        // against DarkSoulArmyEndTime.
                        return data.DarkSoulArmyEndTime - TimeKit.GetSecondTime();
                }

            }
            else
            {
                var end = startTime + durationTime;
                var now = TimeKit.GetNowUnixTime();
                return end - now;
            }

            return 0;
        }

        /// <summary>
        /// The dark-soul branch picks one localized template per phase and fills it with the
        /// formatted seconds. For other scripts a non-positive value shows the red "ended" text.
        /// Readying recomputes the time until start, because the seconds passed in by
        /// LeftTimeCountDownContent measure time until the end. Any other state yields an empty
        /// string.
        /// </summary>
        public string GetLeftTimeCountDownDes(long _seconds)
        {
            string content = string.Empty;
            if (scriptName == "active_darkSoulAttack")
            {
                switch (State)
                {
                    case ActivityState.Readying:
                        content = Lang.get("ActivityModel_20", TimeUtils.GetTimeChineseDescWithDay(_seconds, false, true, 2));
                        break;
                    case ActivityState.OnGoing:
                        content = Lang.get("ActivityModel_21", TimeUtils.GetTimeChineseDescWithDay(_seconds, false, true, 2));
                        break;
                    case ActivityState.AttackingBoss:
                        content = Lang.get("ActivityModel_22", TimeUtils.GetTimeChineseDescWithDay(_seconds, false, true, 2));
                        break;
                    case ActivityState.BossDead:
                        content = Lang.get("ActivityModel_23", TimeUtils.GetTimeChineseDescWithDay(_seconds, false, true, 2));
                        break;
                    case ActivityState.BossRunAway:
                        content = Lang.get("ActivityModel_24", TimeUtils.GetTimeChineseDescWithDay(_seconds, false, true, 2));
                        break;
                }
            }
            else
            {
                if (_seconds <= 0)
                {
                    content = ColorTools.HandlerTextAddColor(Color.red, Lang.get("FirstWeek_Activity_End"));
                }
                else
                {
                    if (State.Equals(ActivityState.Readying))
                    {
                        var end = startTime - TimeKit.GetNowUnixTime();
                        content = TimeUtils.GetTimeChineseDescWithDay(end) + Lang.get("ActivityModel_1");
                    }
                    else if (State.Equals(ActivityState.OnGoing))
                    {
                        content = TimeUtils.GetTimeChineseDescWithDay(_seconds);
                    }
                }
            }

            return content;
        }

        public string LeftTimeCountDownContent
        {
            get
            {
                return GetLeftTimeCountDownDes(GetLeftTimeCountDown());
            }
        }

        /// <summary>
        /// Seconds until the next state change: until the start while Readying, otherwise until the
        /// end, which is negative once it has passed.
        /// </summary>
        public long DelaySecondsHandle()
        {
            var nowTime = TimeKit.GetNowUnixTime();
            if (State == ActivityState.Readying)
            {
                return startTime - nowTime;
            }
            var end = startTime + durationTime;
            return end - nowTime;
        }

        private bool m_bInitShowRedPoint;

        public bool InitShowRedPoint
        {
            get { return m_bInitShowRedPoint; }
            set { m_bInitShowRedPoint = value; }
        }

        /// <summary>
        /// Default predicate that never shows a red point; ShowRedPoint consults it only for
        /// TimeType 1 configs.
        /// </summary>
        public Func<bool> CheakRedPiont = () =>
        {
            return false;
        };

        private int m_nTerm;

        #endregion

        public ActivityShortInfo(int sid, string scriptName, string scriptChildName, string icon, int term = 0)
        {
            this.sid = sid;
            this.scriptName = scriptName;
            this.scriptChildName = scriptChildName;
            this.Icon = icon;
            m_nTerm = term;
            AccessedNet = false;
        }

        /// <summary>
        ///  下发基础数据版本
        /// </summary>
        public ActivityShortInfo(ActivityDataBase dataBase)
        {
            sid = dataBase.sid;
            this.Icon = dataBase.Icon;
            this.serialNumber = dataBase.serialNumber;
            scriptName = dataBase.ScriptName;
            scriptChildName = dataBase.scriptChildName;
            m_nTerm = dataBase.Term;

            startTime = dataBase.startTime;
            durationTime = dataBase.durationTime;
            getTime = dataBase.getTime;
            getEndTime = dataBase.getEndTime;
            // Seeded from dataBase.IsShowRedPoint(), which reads the short info already registered
            // under the same script name in ActivityModel; it is false when there is none.
            m_bInitShowRedPoint = dataBase.IsShowRedPoint();
            AccessedNet = AccessedNet;
            Desc = string.Empty;
        }

        /// <summary>
        ///  网络下发简要数据版本
        /// </summary>
        public ActivityShortInfo(ErlArray erlArray)
        {
            // Fields are read positionally: sid, icon, serial number, script name, child script
            // name, term, then a [start, duration, getTime, getEndTime] tuple and a red-point
            // flag. The order differs from ActivityDataBase's header, since this term has the
            // child name and term before the times.
            var index = 0;
            sid = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
            Icon = erlArray.Value[index++].GetValueString();
            serialNumber = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
            scriptName = erlArray.Value[index++].GetValueString();
            scriptChildName = erlArray.Value[index++].GetValueString();
            m_nTerm = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());

            var seriationList = erlArray.Value[index++] as ErlArray;
            startTime = StringUtils.Str2Long(seriationList.Value[0].GetValueString());
            durationTime = StringUtils.Str2Long(seriationList.Value[1].GetValueString());
            getTime = StringUtils.Str2Long(seriationList.Value[2].GetValueString());
            getEndTime = StringUtils.Str2Long(seriationList.Value[3].GetValueString());

            m_bInitShowRedPoint = StringUtils.Str2Bool(erlArray.Value[index++].GetValueString());
            AccessedNet = false;
            Desc = Lang.get("ActivityModel_19");
        }

        /// <summary>
        ///  显示红点
        /// </summary>
        public bool ShowRedPoint
        {
            get
            {
                var visible = false;
                // With no config or TimeType 2, a Readying activity never shows the point.
                // Otherwise it shows when the initial flag is set, or when data has not yet been
                // fetched and the term is newer than the one stored. Example: term 3 with stored
                // term 2 shows it; after AccessedNet = true the stored term becomes 3 and it no
                // longer shows. TimeType 1 defers to CheakRedPiont, and any other TimeType returns
                // false.
                if (Config == null || Config.TimeType == 2)
                {
                    if (State != ActivityState.Readying)
                    {
                        visible = m_bInitShowRedPoint || (!AccessedNet && m_nTerm > PlayerPrefsManager.Instance.GetActivtyGetDataTerm(scriptName, m_sid));
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (Config.TimeType == 1)
                {
                    if (CheakRedPiont != null)
                    {
                        visible = CheakRedPiont();
                    }
                }
                return visible;
            }
        }
    }
}
