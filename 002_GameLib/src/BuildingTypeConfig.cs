/*
 * Groups small config rows for building kinds: warehouse limits, compound recipes, barracks and
 * infirmary capacity and cost, war hall transport limits, drill ground and auto-experience caps,
 * and trade dock conversion. Only CompoundConfig has logic: GetPartCount reports how many of one
 * item a recipe consumes.
 */
using HonorCore.Config;

namespace GameLib
{
    public class WarehouseConfig:Config
    {
        public readonly long[][] protectedLimit;
        public readonly long[][] storageLimit;
        public readonly long[][] overFlow;
    }
    
    public class CompoundConfig:Config
    {
        public readonly int type;
        public readonly long[][] CostPropArray;
        public readonly int CostTime;
        public readonly int NeedLV;
        public readonly int onceNumLimit;
        public readonly int isShow;   //1  轩辕殇拼图部件合成界面显示使用

        /// <summary>
        /// Scans CostPropArray as {sid, count} pairs and returns the count of the first pair whose
        /// sid matches, cast to int. For {{2001,5},{2002,3}} and sid 2002 it returns 3. It returns
        /// 0 when nothing matches or the array is empty.
        /// </summary>
        public int GetPartCount( long sid )
        {
            for ( int i = 0; i < CostPropArray.Length; i++ )
            {
                if ( sid == CostPropArray[i][0] )
                {
                    return (int)CostPropArray[i][1];
                }
            }

            return 0;
        }
    }

    public class BarracksConfig:Config
    {
        public readonly int countLimit;
        public readonly int recruitOnceLimit;
        public readonly long[][] recruitOnceCost;
    }

    public class InvalidesConfig:Config
    {
        public readonly int countLimit;
        public readonly int treatOnceLimit;
        public readonly long[][] treatOnceCost;
    }

    public class WarHallConfig : Config
    {
        public readonly int countAddit;
        public readonly int transportNumLimit;
        public readonly int recieveNumLimit;
    }

    public class DrillGroundConfig : Config
    {
        public readonly int countLimit;
    }

    public class AutoAddExpConfig : Config
    {
        public readonly int countLimit;
    }

    public class TradeDockConfig : Config
    {
        public readonly int AwardBoxLimit;
        public readonly int convertLimit;
        public readonly float convertRatio;
    }
}
