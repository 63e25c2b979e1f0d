/*
 * Displays a team's target summary, size limit and cost. Assigning Data stores the TeamInfo and
 * redraws at once by passing it on to a child TeamTargetItem. It then writes the maximum player
 * count and a cost label colored by whether the cost can be met.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using Object = UnityEngine.Object;
using GameLib;
using HonorCore.Enent;
using HonorCore.Net;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.GUI.AorUI;
using HonorFore.App;
using HonorFore.Utils;
using HonorFore.GUI;
using HonorCore;
using HonorCore.Config;
using DG.Tweening;
using BattleSystem;


namespace GameLib
{
    public class TeamTargetInfoPanel : MonoSwitch
    {
        TeamTargetItem m_Item;
        AorText m_PeopleLimit;
        AorText m_CostLabel;

        TeamInfo m_Data;

        public TeamInfo Data
        {
            get { return m_Data; }
            // The setter redraws immediately, so child references found in OnAwake must exist
            // before Data is first assigned.
            set 
            {
                m_Data = value;
                RefreshUI();
            }
        }

        public override void OnAwake()
        {
            base.OnAwake();

            m_Item = transform.Find("targetInfo").GetComponent<TeamTargetItem>();
            m_PeopleLimit = transform.Find("infoPanel/numLimit/value").GetComponent<AorText>();
            m_CostLabel = transform.Find("infoPanel/cost/value").GetComponent<AorText>();
        }

        void RefreshUI()
        {
            // A null team leaves every label as it was.
            if (m_Data == null)
                return;

            m_Item.Data = m_Data;
            m_PeopleLimit.text = m_Data.MaxPlayerNum.ToString();
            // The cost shows as "X" followed by the number, for example "X5", in green when
            // CostIsEnough is true and red otherwise.
            m_CostLabel.text = ColorTools.HandlerTextAddColor(m_Data.TeamSampleConfig.CostIsEnough ? ColorTools.Qulity_Green : ColorTools.Qulity_red, "X" + m_Data.TeamSampleConfig.CostNum);
        }
    }
}
