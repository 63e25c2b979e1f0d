using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// Patrol of a map town: what the last explore check of a patrol team found there.
    /// </summary>
    public class MapPatrolData
    {
        public MapAreaTownConfig Config;
        public MapTileTownData TownData;
        public List<MapPatrolEventData> eventList = new List<MapPatrolEventData>();
        public List<MapArmyData> playerArmyList = new List<MapArmyData>();
        public List<AwardData> nowGetAwardList = new List<AwardData>();

        public MapPatrolData(MapAreaTownConfig config, MapTileTownData townData)
        {
            Config = config;
            TownData = townData;
        }

        /// <summary>
        /// Hero card exp the patrol has gained, from the awards of the last check.
        /// </summary>
        public long GetAwardInHeroCardExpPool()
        {
            long num = 0;
            for (int i = 0; i < nowGetAwardList.Count; i++)
            {
                if (nowGetAwardList[i].sid == (long)ResType.Res_HeroCardExpPool)
                {
                    num += nowGetAwardList[i].num;
                }
            }
            return num;
        }

        /// <summary>
        /// A team may be sent on patrol while the patrols of the day are not used up.
        /// </summary>
        public bool CanCheck()
        {
            MapCityDefenceInfoModel model = MapCityDefenceInfoModel.Inst;
            if (model.usePatrolCount >= model.patrolMaxNum)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MapTownTeamPatrol_Desc_4"));
                return false;
            }
            return true;
        }
    }
}
