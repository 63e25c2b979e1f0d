/*
 * Shows one teammate's row: its 1-based position and name, plus its fight value.
 */
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class TeamInfoItem : MonoSwitch
    {
        AorText m_Name;
        AorText m_Power;

        /// <summary>
        /// Must be set before Data, whose setter draws the row; index 0 shows as "1." in front of
        /// the name.
        /// </summary>
        public int m_Index;


        TeammateInfo m_Data;
        public TeammateInfo Data
        {
            get { return m_Data; }
            set { m_Data = value; RefreshUI(); }
        }

        public override void OnAwake()
        {
            base.OnAwake();

            m_Name = transform.Find("name").GetComponent<AorText>();
            m_Power = transform.Find("power/value").GetComponent<AorText>();
        }

        void RefreshUI()
        {
            m_Name.text = (m_Index + 1) + "." + m_Data.TeamateData.Name;
            m_Power.text = m_Data.TeamateData.FightValue.ToString();
        }
    }
}
