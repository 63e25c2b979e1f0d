/*
 * Ranking entries share the base fields of RankData, and each subclass adds the fields for one
 * kind of leaderboard. PackingListToT turns a list typed as the base class into a list of one
 * subclass, and returns an empty list if any element cannot be cast.
 */
using System;
using System.Collections.Generic;
using HonorCore;

namespace GameLib
{ 
    public class RankData
    {
        public int Order;
        public int Type;
        public IconInfo Flag;
        public int Country;
        public RankType RankType;
        public long UID;

        /// <summary>
        /// 装箱函数
        /// </summary>
        public static List<T> PackingListToT<T>(List<RankData> targetList) where T : RankData
        {
            // Elements are cast one by one. Null elements pass the reference cast and are added as
            // null.
            List<T> returnList = new List<T>();
            try
            {
                for (int i = 0; i < targetList.Count; i++)
                {
                    RankData rankData = targetList[i];
                    returnList.Add((T)(object)rankData);
                }
            }
            catch (Exception)
            {
                Log.Error("装箱错误");
                return new List<T>();
            }
            return returnList;
        }
    }

    public class SelfRankData : RankData
    {
        public int CurrentRanking;
        public int YesterdayRanking;
        public int CurrentValue;
    }

    public class PersonalRankData : RankData
    {
        /// <summary>
        /// This is its own field and is not linked to the inherited UID.
        /// </summary>
        public long Uid;
        public string Name;
        public string Icon;
        public long SociatyUid;
        public string SociatyName;
        public string SociatyPresidentName;
        public long ReferCount;
    }

    public class SociatyRankData : RankData
    {
        public string Name;
        public int AdvanceLv;
        public int MemberCount;
        public int ReferCount;
        public int CityCount;
        public string CommanderName;
        public int Level;
        public int Power;

    }
    #region 神魔id排行榜
    public class MapBossRankData : RankData 
    {
        public string sociatyUid;
        public string sociatyName;
        public int sociatyLv;
        public int sociatyFlag;
        public int num;//结果（魔星剩余血量/神魔首位）

        
    }
    #endregion

    /// <summary>
    /// Instances also count as PersonalRankData, so PackingListToT&lt;PersonalRankData&gt; accepts
    /// them alongside plain personal entries.
    /// </summary>
    public class MapDragonHoleRankData : PersonalRankData
    {
        public int floor;
        public int point;
    }

    #region 活动排行数据
    public class AtkCityAwardRankData : RankData
    {
        public string PlayerName;
        public string SociatyName;
        public float HurtValueRatio;
    }
    public class DarkSoulAttackRankData : RankData
    {
        public string PlayerName;
        public int Score;
    }
    #endregion

    public class DuplicateRankData : RankData
    {
        public string name;//用于报告显示
        public int icon;
        public int lv;//玩家等级
        public int powerNum;//战力
        public int timeNum;//耗时
    }
}
