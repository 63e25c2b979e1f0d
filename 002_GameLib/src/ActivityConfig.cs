/*
 * Holds one row of activity settings read through the config system: display text, visibility,
 * order, script type, time type, open windows, scores, help text and rank rewards. Its two members
 * work only on OpenTime. FinalOpenTime returns a copy whose values are pulled back toward a single
 * day. GetActivityDuringTime adds up the span of each window, reading index 0 of each inner array
 * as the start and index 1 as the end.
 */
using System;
using HonorCore.Config;

namespace GameLib
{
    public class ActivityConfig : Config
    {
        public readonly string icon;
        [LangAsset] public readonly string tittle;
        [LangAsset] public readonly string name;
        [LangAsset] public readonly string desc;
        public readonly int visible;
        public readonly int serialNumber;
        public readonly string ScripeType;
        public readonly string ScripeChildType;
        /*
            1:持续连续时间型活动
            2:持续周期性活动
            3:按照开服时间持续性活动
        */
        public readonly int TimeType;
        public readonly int[][] OpenTime;
        public readonly int[] ScoreArray;
        [LangAsset] public readonly string[] HelpInfo;
        public readonly long[][] RankAward;
        [LangAsset] public readonly string Tip;

        /// <summary>
        /// 开服之后multiple*7天开启活动，比如1,第一周开启，2，第二周。
        /// </summary>
        public readonly int StartTime;

        /// <summary>
        /// Builds new arrays on every read, so the OpenTime arrays stored in the config are never
        /// changed. Each value is shifted at most once by a day of 24 * ONE_HOUR_SECOND: a value of
        /// -ONE_HOUR_SECOND becomes 23 * ONE_HOUR_SECOND. A value equal to exactly one day is left
        /// unchanged.
        /// </summary>
        public int[][] FinalOpenTime
        {
            get
            {
                //计算当前时间 表格配置的是utc所以处理成utc时间
                int targetTime = DateTime.UtcNow.Hour;
                targetTime *= GameUtils.ONE_HOUR_SECOND;
                int[][] openTimes = new int[OpenTime.Length][];
                for( int i = 0; i < OpenTime.Length; i++ )
                {
                    openTimes[i] = new int[OpenTime[i].Length];
                    for( int j = 0; j < OpenTime[i].Length; j++ )
                    {
                        openTimes[i][j] = OpenTime[i][j];
                        if( openTimes[i][j] < 0 )
                        {
                            openTimes[i][j] += 1 * 24 * GameUtils.ONE_HOUR_SECOND;
                        }
                        else if( openTimes[i][j] > 1 * 24 * GameUtils.ONE_HOUR_SECOND )
                        {
                            openTimes[i][j] -= 1 * 24 * GameUtils.ONE_HOUR_SECOND;
                        }
                    }
                }

                return openTimes;
            }
        }

        /// <summary>
        /// For {{100,400},{1000,1600}} this returns 300 + 600 = 900. An empty OpenTime returns 0.
        /// The result is in the same unit as OpenTime.
        /// </summary>
        public long GetActivityDuringTime()
        {
            var time = 0L;
            for(int i = 0; i < OpenTime.Length; i ++)
            {
                time += (OpenTime[i][1] - OpenTime[i][0]);
            }
            return time;
        }
    }
}
