/*
 * Holds one minimap area's config plus its occupier's colour id, uid and name, and derives from
 * them whether the area is fully occupied and which colour to draw. Both derived properties treat
 * a colour id of -1 as having no occupier.
 */
using HonorCore.Config;
using System.Collections.Generic;
using UnityEngine;

namespace GameLib
{
    public class MiniMapAreaData
    {
        public long SID;
        public MapAreaConfig MapAreaData;
        /// <summary>
        /// True only when a colour id is set and every town id in MapAreaData.ContainTown is among
        /// the towns MapTownModel reports for sociatyUid; e.g. towns {3, 7} with occupied {3} gives
        /// false. A set colour id with no towns in the area gives true, and the loop still runs
        /// after result is already false.
        /// </summary>
        public bool IsFullyOccupied
        {
            get
            {
                bool result = true;
                //判断占领者
                if (OccupySociatyColorId == -1L)
                {
                    result = false;
                }
                //判断改区域内的城镇是否全属于 该占领者
                int[] ids = MapAreaData.ContainTown;
                List<long> occupyIds = MapTownModel.Instance.GetOccupyTownsIDForSociatyUid(sociatyUid);
                for (int cnt = 0; cnt < ids.Length; cnt++)
                {
                    int element = ids[cnt];
                    // Each int town id widens to long to match the list element type.
                    if (!occupyIds.Contains(element))
                    {
                        result = false;
                    }
                }
                return result;
            }
        }

        public Color OccupySociatyColor
        {
            get
            {
                // A colour id of -1, or one with no SociatyInfluenceColorConfig entry, falls back
                // to white, so GetConfigFromDic is only reached for ids that exist.
                if (OccupySociatyColorId == -1L || !ConfigManager.Instance.IsExistConfigFromDic<SociatyInfluenceColorConfig>(OccupySociatyColorId))
                {
                    return Color.white;
                }
                SociatyInfluenceColorConfig colorConfig = ConfigManager.Instance.GetConfigFromDic<SociatyInfluenceColorConfig>(OccupySociatyColorId);
                return (Color)colorConfig.ShowColor;
            }
        }

        /// <summary>
        /// 占领者颜色
        /// </summary>
        public long OccupySociatyColorId = -1L;//颜色id，参见表SociatyInfluenceColor
        /// <summary>
        /// 占领者Uid
        /// </summary>
        public string sociatyUid = "0";
        /// <summary>
        /// 占领者名称
        /// </summary>
        public string sociatyName = "";
    }
}
