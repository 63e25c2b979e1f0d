/*
 * Shows one row of the city attack ranking: position, player name and damage share formatted as a
 * percentage. Setting Data redraws the row at once, so OnAwake must already have found the three
 * text fields. CityAwardReport sets Data right after loading and parenting each row.
 */
using HonorFore.App;
using HonorCore;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.GUI.AorUI;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Net.Erl;

namespace GameLib
{
    public class CityRankItem : MonoSwitch
    {
        private AorText m_Rank;
        private AorText m_Name;
        private AorText m_Siegedamage;
        private AtkCityAwardRankData m_Data;
        public AtkCityAwardRankData Data
        {
            set {
                m_Data = value;
                RefreshUI();
            }
        }
        public override void OnAwake()
        {
            base.OnAwake();
            m_Rank = transform.Find("ranking/value").GetComponent<AorText>();
            m_Name = transform.Find("name/value").GetComponent<AorText>();
            m_Siegedamage = transform.Find("siegedamage/value").GetComponent<AorText>();
        }

        private void RefreshUI()
        {

            m_Rank.text = m_Data.Order.ToString();
            m_Name.text = m_Data.PlayerName;
            m_Siegedamage.text = Lang.get("Common_Percentage", m_Data.HurtValueRatio);           
        }
    }
}
