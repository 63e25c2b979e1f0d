/*
 * Builds the display text for one patrol event: a colored time stamp, the win or lose description
 * from its config with any eventInfo values filled in, then optional lines for experience gained,
 * items spent and items received. Each extra line is added only when its value is positive or its
 * list is non-empty.
 */
using System.Collections.Generic;
using System.Text;

namespace GameLib
{
    public class MapPatrolEventData
    {
        public int happenTime;

        public List<AwardData> costList;
        public List<AwardData> awardList;

        public int formationRoleExp;

        public ExploreEventConfig config;
        public List<string> eventInfo;

        public bool isWin;

        public string desc
        {
            get
            {
                StringBuilder str = new StringBuilder();
                str.Append(ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, TimeUtils.GetTime_Hms(happenTime)) + ColorTools.HandlerTextAddColor(new UnityEngine.Color32(36, 46, 61, 0), "　"));
                // The text appended so far, including the time prefix, becomes a format string.
                // For example, descWin "Found {0} gold" with eventInfo ["50"] ends as "... Found
                // 50 gold". eventInfo is read without a null check, so it must be set before desc
                // is read.
                string desc = isWin ? config.descWin : config.descLose;
                str.Append(desc);
                if (eventInfo.Count > 0)
                {
                    str.Replace(str.ToString(), string.Format(str.ToString(), eventInfo.ToArray()));
                }

                if (formationRoleExp > 0)
                {
                    str.Append("\n").Append(Lang.get("Map_Explore_Event_Get")).Append(ColorTools.HandlerTextAddColor(ColorTools.Qulity_Purple, Lang.get("Map_Explore_Event_Exp", formationRoleExp)));
                }

                if (costList != null && costList.Count > 0)
                {
                    str.Append("\n").Append(Lang.get("Map_Explore_Event_Cost") + GameUtils.ItemListToNameAndNumStr(GetAwardManager.Instance.AwardListToItemList(costList),false));
                }

                if (awardList != null && awardList.Count > 0)
                {
                    str.Append("\n").Append(Lang.get("Map_Explore_Event_Get") + GameUtils.ItemListToNameAndNumStr(GetAwardManager.Instance.AwardListToItemList(awardList), true));
                }
                return str.ToString();
            }
        }
    }
}
