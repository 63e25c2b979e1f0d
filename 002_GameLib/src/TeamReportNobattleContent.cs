/*
 * Shows the time of a team battle report in which no fight took place. Assigning Data stores the
 * report and immediately refreshes the time label, so OnAwake must have bound the labels first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HonorCore;
using BattleSystem;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// 未战斗邮件
    /// </summary>
    public class TeamReportNobattleContent : HonorFore.App.MonoSwitch
    {
        AorText m_Time;
        AorText m_Describe;

        TeamBattleReport m_Data;
        public TeamBattleReport Data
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
            m_Time = transform.Find("time").GetComponent<AorText>();
            m_Describe = transform.Find("describel").GetComponent<AorText>();
        }

        /// <summary>
        /// Formats the report's BattleTime with TimeUtils.GetTimeDescExtra; a null Data makes this
        /// throw.
        /// </summary>
        public void RefreshUI()
        {
            m_Time.text = TimeUtils.GetTimeDescExtra(m_Data.BattleTime);

        }
    }
}
