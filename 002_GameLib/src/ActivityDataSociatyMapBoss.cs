/*
 * Rebuilds the rank award list from the activity config each time info is loaded, so a reload
 * replaces the entries rather than adding to them. User info is left entirely to the base class.
 */
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Net.Erl;

namespace GameLib
{
    public class ActivityDataSociatyMapBoss : ActivityDataBase
    {
        public List<ActivityRankData> ActivityRankAwardList = new List<ActivityRankData>();

        public ActivityDataSociatyMapBoss()
        {
        }

        public override void InitActivityInfo(ErlArray erlArray)
        {
            base.InitActivityInfo(erlArray);
            ActivityRankAwardList.Clear();
            // A null or empty RankAward array leaves the list empty.
            if(Config.RankAward!=null&&Config.RankAward.Length!=0)
            {
                for (int i = 0; i < Config.RankAward.Length; i++)
                {
                    ActivityRankAwardList.Add(new ActivityRankData(Config.RankAward[i]));
                }
            }
        }

        public override void InitActivityUserInfo(ErlArray erlArray)
        {
            base.InitActivityUserInfo(erlArray);
        }
    }
}
