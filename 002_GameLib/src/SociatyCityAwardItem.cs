/*
 * Displays one city's row in the reward window: the town-type icon, the city name and a scrolling
 * list of that city's rewards. Assigning Data rebuilds the row, and the reward list fills its
 * cells through RefreshAwardItem by index into the cached award list. The icon and every reward
 * are grayed when the city's reward cannot be claimed.
 */
using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Enent;

namespace GameLib
{
    public class SociatyCityAwardItem : MonoSwitch
    {
        private AorImage m_CityIcon;
        private AorText m_CityName;
        private MyScrollList m_ScrollList;

        private List<ItemData> m_CurrentAward;
        private AwardCityInfo m_Data;
        private SociatyCityAward m_SociatyCityAward;

        /// <summary>
        /// The setter redraws immediately, so OnAwake must already have run when Data is assigned.
        /// </summary>
        public AwardCityInfo Data
        {
            get { return m_Data; }
            set
            {
                m_Data = value;
                RefreshUI();
            }
        }

        public override void OnAwake()
        {
            base.OnAwake();
            m_CityIcon = transform.Find("root/cityIcon").GetComponent<AorImage>();
            m_CityName = transform.Find("root/cityIcon/name").GetComponent<AorText>();
            m_ScrollList = transform.Find("root/ScrollList").GetComponent<MyScrollList>();
        }

        private void RefreshUI()
        {
            //城市图标
            m_CityIcon.LoadImage("Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB", "icon_city_" + (int)m_Data.CityData.GetMiniData().TownType);
            m_CityIcon.SetGray(!m_Data.IsCanAward);
            m_CityIcon.SetNativeSize();
            //城市名字
            m_CityName.text = m_Data.CityData.GetMiniData().config.name;
            //物品列表
            m_CurrentAward = m_Data.CityData.GetAward();
            m_ScrollList.StartUpdataDragInfo(m_CurrentAward.Count, RefreshAwardItem, null);
        }

        private void RefreshAwardItem(Transform tran, int index)
        {
            m_SociatyCityAward = tran.GetComponent<SociatyCityAward>();
            // Each reward inherits the city's claimable state, so all of a city's rewards gray out
            // together.
            m_SociatyCityAward.Init(m_CurrentAward[index].baseData.alphaIcon, m_CurrentAward[index].count, m_Data.IsCanAward);
        }
    }
}
