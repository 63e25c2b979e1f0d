/*
 * Renders one teammate row with icon, level, name, power and a state label that counts down once
 * per second. Init stores the team, the teammate and whether the viewer is captain, then draws the
 * row and starts a one-second coroutine. When a gathering or marching countdown goes below zero,
 * the row writes the next state into the teammate info, stops its timer and, if the team is fully
 * arrived, reports arrival through MapNet. The remove button passes the teammate's UID to the open
 * team room view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using HonorFore.Asset;
using HonorCore.Net;

namespace GameLib
{
    public class TeammateItem : MonoSwitch
    {
        private Transform m_IconRoot;
        private AorText m_Lvlabel;
        private AorText m_Name;
        private AorText m_PowerLabel;

        private AorText m_StateLabel;
        private AorButton m_RemoveBtn;
        private Transform m_Captain;
        private TeammateInfo m_TeammateInfo;
        /// <summary>
        /// Whether the viewing player is captain; it controls the remove button, not the captain
        /// badge.
        /// </summary>
        private bool m_IsCaptain;

        private Coroutine m_Timer;
        /// <summary>
        /// True only if this teammate still had a positive countdown when the row was drawn.
        /// Arrival is reported only for rows that watched the countdown run out, not for rows bound
        /// after it had already expired.
        /// </summary>
        private bool m_IsArrive;
        private TeamInfo m_TeamInfo;
        
        private ItemPrefBase m_IconItem;

        public override void OnAwake()
        {
            base.OnAwake();
            m_IconRoot = transform.Find("iconRoot/icon");
            m_Captain = transform.Find("iconRoot/captain");
            m_Lvlabel = transform.Find("Panel/nameAndLv/lv").GetComponent<AorText>();
            m_Name = transform.Find("Panel/nameAndLv/name").GetComponent<AorText>();
            m_PowerLabel = transform.Find("Panel/powerPanel/value").GetComponent<AorText>();
            m_StateLabel = transform.Find("Panel/StatePanel/value").GetComponent<AorText>();
            m_RemoveBtn = transform.Find("RemoveBtn").GetComponent<AorButton>();
            m_RemoveBtn.onClick.AddListener(RemoveBtnClickEvent);
        }

        public void Init(TeamInfo teamInfo, TeammateInfo info, bool IsCaptain)
        {
            m_TeamInfo = teamInfo;
            m_TeammateInfo = info;
            m_IsCaptain = IsCaptain;
            RefreshUI();
        }

        private void RefreshUI()
        {
            InitIcon();
            m_Lvlabel.text = Lang.get("MagicDragon_Tab_10", m_TeammateInfo.TeamateData.Lv);
            // Only a captain viewer sees the button, and never on the captain's own row.
            m_RemoveBtn.gameObject.SetActive(m_IsCaptain && !m_TeammateInfo.IsCaptain);
            m_Captain.gameObject.SetActive(m_TeammateInfo.IsCaptain);
            m_Name.text = m_TeammateInfo.TeamateData.Name;
            m_PowerLabel.text = m_TeammateInfo.TeamateData.FightValue.ToString();
            // Example: CountDown 5 at bind sets this to true; CountDown -2 sets it to false, so no
            // arrival call follows from this row.
            m_IsArrive = m_TeammateInfo.CountDown > 0;
            StateRefresh();
            StartTimer();
        }

        private void InitIcon()
        {
            // The icon prefab loads asynchronously on the first draw and is reused on later draws
            // with new data only.
            if (m_IconItem == null)
            {
                ResourceTool.CreatObj("CommRes/Common/Items/ItemPref",
                    (GameObject obj) => {
                        if (obj == null)
                            return;
                        // If this row was destroyed while loading, the new object is destroyed so
                        // it is not left without a parent.
                        if (this == null || gameObject == null)
                        {
                            UnityEngine.Object.Destroy(obj);
                        }
                        else
                        {
                            obj.transform.SetParent(m_IconRoot, false);
                            m_IconItem = obj.GetComponent<ItemPrefBase>();
                            m_IconItem.SetData(2, m_TeammateInfo.TeamateData.Icon);
                        }
                    }, ELoadType.Default, true);
            }
            else
            {
                m_IconItem.SetData(2, m_TeammateInfo.TeamateData.Icon);
            }
        }

        private IEnumerator StateTimer()
        {
            while (true)
            {
                StateRefresh();
                // The label is redrawn once per second until StopTiemr ends the coroutine.
                yield return new WaitForSeconds(1);
            }
        }

        private void StateRefresh()
        {
            long countDown = m_TeammateInfo.CountDown;

            if (m_TeammateInfo.State == TeammateState.JiJieZhong)
            {
                // Only a negative countdown ends the phase; a countdown of exactly 0 still shows
                // the timer text.
                if (countDown < 0)
                {
                    // The new state is written back into the shared teammate info, so later
                    // redraws take the final-state branch below.
                    m_TeammateInfo.State = TeammateState.YiJiJie;
                    m_StateLabel.text = Lang.get("Team_10");
                    StopTiemr();

                    // The arrival call needs both this row to have watched the countdown and the
                    // whole team to be arrived.
                    if (m_IsArrive && m_TeamInfo.IsFullArrive)
                    {
                        GameNetBase.getNet<MapNet>().ArmyArrive(m_TeamInfo.GetCaptainUVUId.ToString(),m_TeammateInfo.IsMe, null);
                    }
                }
                else
                {
                    m_StateLabel.text = Lang.get("Team_09") + TimeUtils.ConvertSecondSTo_h_m_s(countDown);
                }
            }
            else if (m_TeammateInfo.State == TeammateState.XingJunZhong)
            {
                if (countDown < 0)
                {
                    m_TeammateInfo.State = TeammateState.ToPlace;
                    m_StateLabel.text = Lang.get("Team_12");
                    StopTiemr();

                    if (m_IsArrive && m_TeamInfo.IsFullArrive)
                    {
                        GameNetBase.getNet<MapNet>().ArmyArrive(m_TeamInfo.GetCaptainUVUId.ToString(),m_TeammateInfo.IsMe, null);
                    }
                }
                else
                {
                    m_StateLabel.text = Lang.get("Team_11") + TimeUtils.ConvertSecondSTo_h_m_s(countDown);
                }
            }
            else
            {
                // Any other state is shown as final: YiJiJie shows Team_10 and every other state
                // shows Team_12.
                m_StateLabel.text = (m_TeammateInfo.State == TeammateState.YiJiJie) ? Lang.get("Team_10") : Lang.get("Team_12");
            }
        }

        private void StartTimer()
        {
            // Stopping first keeps a single timer per row when Init is called again on a reused
            // row.
            StopTiemr();
            m_Timer = StartCoroutine(StateTimer());
        }

        private void StopTiemr()
        {
            if (m_Timer != null)
            {
                StopCoroutine(m_Timer);
                m_Timer = null;
            }
        }

        private void RemoveBtnClickEvent()
        {
            TeamRoomWindow.View.RemoveTeammate(m_TeammateInfo.TeamateData.Uid);
        }
    }
}
