// Replacement of the HonorCore time helpers (outside framework): server time, Unix time and dates.
using System;

namespace HonorCore.Time
{
    /// <summary>
    /// Server time. loginServerTime is set at login to the server's time (in Unix seconds) less
    /// the seconds the app had run then, so server time now is loginServerTime plus the seconds
    /// the app has run (UnityEngine.Time.realtimeSinceStartup). Before login the local clock
    /// stands in for it.
    /// </summary>
    public static partial class TimeKit
    {
        public static int loginServerTime;

        /// <summary>Server time now, in Unix seconds.</summary>
        public static int GetSecondTime()
        {
            if (loginServerTime == 0)
            {
                return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            }
            return loginServerTime + (int)UnityEngine.Time.realtimeSinceStartup;
        }

        /// <summary>Server time now, in Unix seconds.</summary>
        public static long GetNowUnixTime()
        {
            return GetSecondTime();
        }

        /// <summary>The local date and time of a Unix time in seconds.</summary>
        public static DateTime GetDateTime(long unixSeconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixSeconds).LocalDateTime;
        }

        /// <summary>The local date and time of the server time now.</summary>
        public static DateTime GetNowDateTime()
        {
            return GetDateTime(GetNowUnixTime());
        }

        /// <summary>The local clock, in Unix milliseconds.</summary>
        public static long CurrentTimeMillis()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
