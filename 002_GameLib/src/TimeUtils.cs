/*
 * Turns second counts and Unix timestamps into display strings and back: clock-style "HH:MM:SS"
 * text, "time ago" text, countdowns with localized day, hour, minute and second units, and seconds
 * until a given time of day or weekday. The current time comes from TimeKit, except in
 * GetCurrentSystemDaySecondS, which reads the device clock. Several methods build their own
 * Unix-epoch DateTime, some shifted eight hours ahead, instead of using TimeKit. Unit names come
 * from Lang.get keys. The class has no fields, so its static methods need no call order.
 */
using System;
using System.Text;
using HonorCore.Time;
using HonorCore;
using UnityEngine;

namespace GameLib
{
    public class TimeUtils
    {
        /// <summary>
        /// 把从1970-1-1 00:00:00开始到lastTime的时间转换为当天的时间（秒）
        /// </summary>
        /// <param name="lastTime"></param>
        /// <returns></returns>
        public static long GetSecondsOfDay(long lastTime, bool isUtc = true)
        {
            // With isUtc false the epoch starts at 08:00, shifting each timestamp eight hours
            // ahead. The result is seconds since midnight on that clock, so 3600 gives 3600 when
            // isUtc is true and 32400 (09:00) when it is false.
            DateTime srcDateTime = isUtc ? new DateTime(1970, 1, 1, 0, 0, 0) : new DateTime(1970, 1, 1, 8, 0, 0);
            DateTime lastDateTime = srcDateTime.AddSeconds(lastTime);
            long lastSeconds = lastDateTime.Hour * 60 * 60 + lastDateTime.Minute * 60 + lastDateTime.Second;

            return lastSeconds;
        }

        public static string ConvertSecondSTo_h_m_s(long _SecondS)
        {
            string resultStr = "";
            try
            {
                // Hours are not wrapped at a day, so 90061 gives "25:01:01". Each part is
                // zero-padded to two digits when below 10, which expects a non-negative input.
                long hours = _SecondS / 60 / 60 * 1;
                long mins = _SecondS % (60 * 60) / 60 * 1;
                long sec = (_SecondS % (60 * 60)) % 60 * 1;

                if (hours < 10)
                    resultStr += "0" + hours.ToString();
                else
                    resultStr += hours.ToString();

                resultStr += ":";

                if (mins < 10)
                    resultStr += "0" + mins.ToString();
                else
                    resultStr += mins.ToString();


                resultStr += ":";
                if (sec < 10)
                    resultStr += "0" + sec.ToString();
                else
                    resultStr += sec.ToString();
            }
            catch (System.Exception ex)
            {
                Log.Warning("Catch:" + ex.Message);
            }
            return resultStr;
        }

        public static string ConvertSecondSTo_h_m(long _SecondS)
        {
            string resultStr = "";
            try
            {
                // Leftover seconds are dropped, so 3725 gives "01:02" and 90061 gives "25:01".
                long hours = _SecondS / 60 / 60 * 1;
                long mins = _SecondS % (60 * 60) / 60 * 1;

                if (hours < 10)
                    resultStr += "0" + hours.ToString();
                else
                    resultStr += hours.ToString();

                resultStr += ":";

                if (mins < 10)
                    resultStr += "0" + mins.ToString();
                else
                    resultStr += mins.ToString();
            }
            catch (System.Exception ex)
            {
                Log.Warning("Catch:" + ex.Message);
            }
            return resultStr;
        }


        public static int Convert_h_m_sToSecondS(string _Time)
        {
            // Needs at least three ':'-separated parts, otherwise indexing throws. A part that is
            // not a number parses as 0 through TryParse, and "01:02:03" gives 3600 + 120 + 3 =
            // 3723.
            string[] _TimeStr = _Time.Split(':');
            int _Hours = 0;
            int _Mins = 0;
            int _Sec = 0;
            int.TryParse(_TimeStr[0], out _Hours);
            int.TryParse(_TimeStr[1], out _Mins);
            int.TryParse(_TimeStr[2], out _Sec);
            _Hours *= 60 * 60;
            _Mins *= 60;
            _Sec = _Hours + _Mins + _Sec;
            return _Sec;
        }

        /// <summary>
        /// 得到当天的秒数
        /// </summary>
        /// <returns></returns>
        public static int GetCurrentDaySecondS()
        {
            DateTime _CurrentTime = TimeKit.GetNowDateTime();
            // Uses TimeKit's current time, while GetCurrentSystemDaySecondS reads DateTime.Now;
            // 14:30:15 gives 50400 + 1800 + 15 = 52215.
            return _CurrentTime.Hour * 60 * 60 + _CurrentTime.Minute * 60 + _CurrentTime.Second;
        }
        /// <summary>
        /// 得到当天的秒数
        /// </summary>
        /// <returns></returns>
        public static int GetCurrentSystemDaySecondS()
        {
            DateTime _CurrentTime = DateTime.Now;
            return _CurrentTime.Hour * 60 * 60 + _CurrentTime.Minute * 60 + _CurrentTime.Second;
        }

        public static string GetTimeFormat( long time)
        {
            string txt = "";
            if (time.Equals(0))
            {
                // A zero timestamp gets its own coloured text instead of an elapsed time.
                return ColorTools.HandlerTextAddColor(new Color(179f / 255f, 247f / 255f, 112f / 255f), Lang.get("GameUtils_1"));
            }

            // Elapsed seconds since time, sorted into bands: under a minute, under an hour, under
            // a day, and a day or more. Each band is truncated, so 3700 seconds ago reads 1 with
            // the GameUtils_4 suffix.
            long cTime = (long)(TimeKit.GetNowUnixTime() - time);

            if (cTime < 60)
            {
                if (cTime <= 0)
                {
                    // A timestamp at or after now shows as 1 second, so the text never reads zero
                    // or negative.
                    cTime = 1;
                }
                txt = cTime + Lang.get("GameUtils_2");
            }

            else if (cTime >= 60 && cTime < 60 * 60)
            {
                txt = cTime / 60 + Lang.get("GameUtils_3");
            }

            else if (cTime >= 60 * 60 && cTime < 24 * 60 * 60)
            {
                txt = cTime / 60 / 60 + Lang.get("GameUtils_4");
            }

            else if (cTime >= 24 * 60 * 60)
            {
                txt = cTime / 60 / 60 / 24 + Lang.get("GameUtils_5");
            }

            return txt;
        }

        /// <summary>
        /// Splits the seconds into days, hours, minutes and seconds, then writes units from the
        /// first non-zero one, up to maxUnitCount units. It can also pad with leading zero units up
        /// to mintUnitCount units. With maxUnitCount 2, 3661 stops at 1 hour 1 minute.
        /// mintUnitCount must not exceed 4, or the padding loop indexes below 0.
        /// </summary>
        static public string GetTimeFormatForChinese(long seconds, int maxUnitCount = 4, int mintUnitCount = 4)
        {
            if (seconds < 0)
            {
                seconds = 0;
            }

            string res = "";
            long[] timeList = new long[4];
            string[] unitList = { Lang.get("Unit_Day"), Lang.get("GameUtils_6"), Lang.get("GameUtils_7"), Lang.get("Unit_Second") };

            if (seconds >= 24 * 60 * 60)
            {
                timeList[0] = seconds / (24 * 60 * 60);
                seconds -= timeList[0] * 24 * 60 * 60;
            }

            if (seconds >= 60 * 60)
            {
                timeList[1] = seconds / (60 * 60);
                seconds -= timeList[1] * 60 * 60;
            }

            if (seconds >= 60)
            {
                timeList[2] = seconds / 60;
                seconds -= timeList[2] * 60;
            }

            if (seconds > 0)
            {
                timeList[3] = seconds;
            }

            // index records the first non-zero unit. Zero units after it are written too, so 3601
            // continues with 0 minutes and 1 second; reaching maxUnitCount returns before any
            // padding.
            int index = 0;
            for (int i = 0; i < timeList.Length; ++i)
            {
                if (timeList[i] > 0)
                {
                    if (res == "")
                    {
                        index = i;
                    }

                    res += timeList[i] + unitList[i];
                    maxUnitCount -= 1;
                }
                else 
                {
                    if (res != "" && maxUnitCount > 0)
                    {
                        res += timeList[i] + unitList[i];
                        maxUnitCount -= 1;
                    }
                }

                if (maxUnitCount == 0)
                {
                    return res;
                }
            }

            // offset counts the units from the first non-zero one to the end, and the missing ones
            // up to mintUnitCount are prepended as zeros. With the defaults, 3661 has offset 3, so
            // one zero day is added in front of 1 hour 1 minute 1 second. Zero seconds has offset
            // 4 and gives "".
            int offset = timeList.Length - index;
            int unitNum = mintUnitCount - offset;
            if (unitNum <= 0)
            {
                return res;
            }

            for (int i = 1; i <= unitNum; ++i)
            {
                int tempIndex = index - i;
                res = timeList[tempIndex] + unitList[tempIndex] + res;
            }

            return res;
        }

        public static string GetTimeFormatExtra(int time)
        {
            string txt = "";

            // Only more than a full day gets a day prefix: 86400 stays "24:00:00", while 90061
            // becomes 1 with the GameUtils_8 text followed by "01:01:01".
            if (time > 24 * 60 * 60)
            {
                int day = time / (24 * 60 * 60);
                txt = day + Lang.get("GameUtils_8");
                time = time - day * 24 * 60 * 60;
            }

            txt = txt + ConvertSecondSTo_h_m_s(time);

            return txt;
        }

        /// <summary>
        /// 获取到小时间与每天秒数转换
        /// </summary>
        /// <param name="hour"></param>
        /// <param name="minute"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public static int GetSecondsToSpecDay(int hour, int minute, int day = 0)
        {
            int time = 0;
            DateTime now = TimeKit.GetNowDateTime();
            int daySec = now.Hour * 60 * 60 + now.Minute * 60 + now.Second;
            // Seconds from now to hour:minute on the day that is `day` days ahead (0 for today),
            // negative once that moment has passed. At 10:00:00, hour 12 and minute 30 give 45000
            // - 36000 = 9000.
            time = day * 24 * 60 * 60 + hour * 60 * 60 + minute * 60 - daySec;

            return time;
        }

        /// <summary>
        /// 距离特定时间有几天
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static int GetDayToSpecTime(long time)
        {
            long seconds = 0;
            seconds = time - TimeKit.GetNowUnixTime();
            // Whole days left until time, truncated and then floored at 0: 1.9 days gives 1, and a
            // past time gives 0.
            int day = (int)(seconds / (24 * 60 * 60));
            day = day >= 0 ? day : 0; 
            return day;
        }

        public static string GetTime_Hms(long time)
        {
            // 将Unix时间戳转换为DateTime类型时间问题
            System.DateTime dtStart = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            // ToLocalTime moves the epoch into the device's time zone, and the timestamp is added
            // as ticks (10,000,000 per second), so the result is the device-local clock time.
            long lTime = time * 10000000;
            System.TimeSpan toNow = new System.TimeSpan(lTime);
            System.DateTime targetTime = dtStart.Add(toNow);
            return targetTime.ToString("HH:mm:ss");
        }

        /// <summary>
        /// 将时间转换为显示字符串 05:09
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetTimeDesc(long time, int digit = 3)
        {
            // digit 1 gives only "SS", 2 gives "MM:SS" without hours, and any other value gives
            // "HH:MM:SS", so 3725 gives "05", "02:05" and "01:02:05".
            int hours = (int)(time / 3600);
            int minute = (int)(time / 60 % 60);
            int seconds = (int)(time % 60);

            if (1 == digit)
            {
                return seconds.ToString("D2");
            }
            else if (2 == digit)
            {
                return minute.ToString("D2") + ":" + seconds.ToString("D2");
            }
            else 
            {
                return hours.ToString("D2") + ":" + minute.ToString("D2") + ":" + seconds.ToString("D2");
            }
        }


        public static string GetMatchTimeDesc(long time)
        {
            // Shows at most the two largest units, unpadded: 3725 gives "1h2m", 125 gives "2m5s"
            // and 45 gives "45s".
            int hours = (int)(time / 3600);
            int minute = (int)(time / 60 % 60);
            int seconds = (int)(time % 60);

            if (hours >= 1)
            {
                return hours.ToString() + "h" + minute.ToString() + "m";
            }
            else if(minute>=1)
            {
                return minute.ToString() + "m" + seconds.ToString() + "s";
            }
            else
            {
                return seconds.ToString() + "s";
            }
        }

        /// <summary>
        /// 获取到时间描述2014-09-23 11:08:06
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetTimeDescExtra(long time)
        {
            // The epoch is set eight hours ahead of midnight, so the output is that shifted clock.
            // The sortable 's' format yields yyyy-MM-ddTHH:mm:ss, and the 'T' is swapped for a
            // space.
            DateTime srcDateTime = new DateTime(1970, 1, 1, 8, 0, 0);
            DateTime lastDateTime = srcDateTime.AddSeconds(time);
            string timeStr = lastDateTime.GetDateTimeFormats('s')[0].ToString();
            timeStr = timeStr.Replace('T', ' ');
            return timeStr;
        }
        /// <summary>
        /// 获取中文时间描述
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetTimeChineseDesc(long time)
        {
            StringBuilder sb = new StringBuilder();
            int hours = (int)(time / 3600);
            int minute = (int)(time / 60 % 60);
            int seconds = (int)(time % 60);

            if (hours > 0)
            {
                sb.Append(string.Format("{0}{1}", hours, Lang.get("Unit_Hour")));
            }
            if (minute > 0)
            {
                sb.Append(string.Format("{0}{1}", minute, Lang.get("Unit_Minute")));
            }

            // For a non-negative time the seconds part is appended every time, even at zero, while
            // zero hours or minutes are left out: 3600 gives 1 hour followed by 0 seconds.
            if (seconds >= 0 || (hours == 0 && minute == 0))
            {
                sb.Append(string.Format("{0}{1}", seconds, Lang.get("Unit_Second")));
            }
            return sb.ToString();
        }
        /// <summary>
        /// 获取时间轴,文本的描述（有天）
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetTimeChineseDescWithDay(long time, bool bShowSecend = true,bool bShowSecondLessThanADay = false, int type = 0,bool space = false)
        {
            string _Day = null;
            string _Hour = null;
            string _Minute = null;
            string _Second = null;
            // type 0 and 1 pick localized unit names, with 1 using the _2 hour and minute
            // variants. Type 2 uses the letters d, h, m and s, and any other value leaves the
            // units null.
            switch (type)
            {
                case 0:
                    _Day = Lang.get("Unit_Day");
                    _Hour = Lang.get("Unit_Hour");
                    _Minute = Lang.get("Unit_Minute");
                    _Second = Lang.get("Unit_Second");
                    break;
                case 1:
                    _Day = Lang.get("Unit_Day");
                    _Hour = Lang.get("Unit_Hour_2");
                    _Minute = Lang.get("Unit_Minute_2");
                    _Second = Lang.get("Unit_Second");
                    break;
                case 2:
                    _Day = "d";
                    _Hour = "h";
                    _Minute = "m";
                    _Second = "s";
                    break;
                default:
                     break;
            }

            StringBuilder sb = new StringBuilder();
            // time is split into whole days and the remainder within the day, so 90061 gives 1 day
            // plus 3661 seconds, read as 1 hour, 1 minute and 1 second.
            long secondLessThanADay = time % (24 * 60 * 60);
            long days = time / (24 * 60 * 60);
            if (days > 0)
            {
                // Each piece passes its count and unit to the localized Common_Tow template. With
                // space set, a space follows each piece, the last one included.
                sb.Append(Lang.get("Common_Tow", days, _Day));
                if (space)
                { sb.Append(" "); }
            }

            int hours = (int)(secondLessThanADay / 3600);
            int minute = (int)(secondLessThanADay / 60 % 60);
            int seconds = (int)(secondLessThanADay % 60);
            if (hours > 0)
            {
                sb.Append(Lang.get("Common_Tow", hours, _Hour));
                if (space)
                { sb.Append(" "); }
            }
            if (minute > 0)
            {
                sb.Append(Lang.get("Common_Tow",minute, _Minute));
                if (space)
                { sb.Append(" "); }
            }
            //不足一天  秒数一定显示
            if(days == 0 && hours == 0 && minute == 0)
            {
                // This branch runs only when days, hours and minutes are all zero, so an input of
                // 0 still shows 0 seconds.
                sb.Append(Lang.get("Common_Tow",seconds, _Second));
                if (space)
                { sb.Append(" "); }
            }
            else if (bShowSecend)
            {
                // With bShowSecend, the default, non-zero seconds follow the larger units, while
                // 90000 gives 1 day 1 hour and no seconds part.
                if (seconds > 0)
                {
                    sb.Append(Lang.get("Common_Tow",seconds, _Second));
                    if (space)
                    { sb.Append(" "); }
                }
            }
            //不足一天时  秒数为0 且需要显示不足一天的秒数
            else if (days <= 0 && bShowSecondLessThanADay)
            {
                // Reached only when bShowSecend is false. Seconds are then kept only for spans
                // under a day, so 3661 keeps its 1 second while 90061 drops it.
                if (seconds > 0)
                {
                    sb.Append(Lang.get("Common_Tow",seconds, _Second));
                    if (space)
                    { sb.Append(" "); }
                }
            }
           
            
            return sb.ToString();
        }

        public static string GetTimeChineseDescWithDay_2(long time, bool bShowSecend = true, bool bShowSecondLessThanADay = false)
        {
            // Picks the same parts as GetTimeChineseDescWithDay with type 1 units, but joins
            // number and unit with plain string.Format, with no template and no spaces.
            StringBuilder sb = new StringBuilder();
            long secondLessThanADay = time % (24 * 60 * 60);
            long days = time / (24 * 60 * 60);
            if (days > 0)
            {
                sb.Append(string.Format("{0}{1}", days, Lang.get("Unit_Day")));
            }

            int hours = (int)(secondLessThanADay / 3600);
            int minute = (int)(secondLessThanADay / 60 % 60);
            int seconds = (int)(secondLessThanADay % 60);
            if (hours > 0)
            {
                sb.Append(string.Format("{0}{1}", hours, Lang.get("Unit_Hour_2")));
            }
            if (minute > 0)
            {
                sb.Append(string.Format("{0}{1}", minute, Lang.get("Unit_Minute_2")));
            }
            //不足一天  秒数一定显示
            if (days == 0 && hours == 0 && minute == 0)
            {
                sb.Append(string.Format("{0}{1}", seconds, Lang.get("Unit_Second")));
            }
            else if (bShowSecend)
            {
                if (seconds > 0)
                {
                    sb.Append(string.Format("{0}{1}", seconds, Lang.get("Unit_Second")));
                }
            }
            //不足一天时  秒数为0 且需要显示不足一天的秒数
            else if (days <= 0 && bShowSecondLessThanADay)
            {
                if (seconds > 0)
                {
                    sb.Append(string.Format("{0}{1}", seconds, Lang.get("Unit_Second")));
                }
            }

            return sb.ToString();
        }

        public static long GetSecondsDistanceWeek(long time, DayOfWeek week)
        {
            // time is read from an epoch with no offset. The target is the next given weekday
            // strictly after the current day, so it is a full week ahead when the current day is
            // already that weekday.
            DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(time);

            int maxWeek;
            if((int)startTime.DayOfWeek < (int)week)
            {
                maxWeek = (int)week - (int)startTime.DayOfWeek;
            }
            else
            {
                maxWeek = 7 + (int)week - (int)startTime.DayOfWeek;
            }
            DateTime targetDay = startTime.AddDays(maxWeek);
            DateTime targetMidnight = new DateTime(targetDay.Year, targetDay.Month, targetDay.Day, 0, 0, 0);
            TimeSpan timeDistance = targetMidnight - startTime;
            // The result counts to the target day's midnight. Monday 10:00 with Wednesday gives
            // 172800 - 36000 = 136800, and Monday 10:00 with Monday gives 604800 - 36000 = 568800.
            return (long)timeDistance.TotalSeconds;
        }

        public TimeUtils()
        {
        }
    }
}
