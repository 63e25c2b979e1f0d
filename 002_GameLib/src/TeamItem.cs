/*
 * Renders one row of a team list and turns its button press into either opening the team room or a
 * join request. Setting Info redraws the row, with a separate layout for SiegeTeamInfo. A
 * Team_Change subscription made in OnAwake and removed in OnDestroy redraws the row when the
 * event's first argument matches the row's TeamUID. Joining is delegated to m_JoinCallBack, which
 * the owner assigns.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using HonorFore.Asset;
using HonorCore.Net;
using HonorCore.Misc;
using HonorCore.Enent;

namespace GameLib
{
    public class TeamItem : MonoSwitch
    {
        private AorText m_TeamName;
        private AorText m_PeopleNum;
        private AorText m_PowerNum;
        private AorText m_LvLimit;
        private AorText m_TimeLabel;
        private AorButton m_OkBtn;
        private AorText m_OkBtnText;
        private GameObject m_Select;

        /// <summary>
        /// The setter picks the layout by the runtime type of the assigned info, so assigning is
        /// all a list needs to do to draw the row.
        /// </summary>
        public TeamInfo Info
        {
            get { return m_Info; }
            set
            {
                m_Info = value;
                if (m_Info is SiegeTeamInfo)
                {
                    RefreshUIForUnion();
                }
                else
                {
                    RefreshUI();
                }
            }
        }

        public CallBack<TeamInfo> m_JoinCallBack;
        public CallBack m_DetailInfoCall;

        private TeamInfo m_Info;

        public override void OnAwake()
        {
            base.OnAwake();
            m_TeamName = transform.Find("root/left/P1/NamePanel/value").GetComponent<AorText>();
            m_PeopleNum = m_TeamName.transform.Find("PeoplePanel/value").GetComponent<AorText>();
            m_PowerNum = m_TeamName.transform.Find("PowerPanel/value").GetComponent<AorText>();
            m_LvLimit = transform.Find("root/left/P2/LvPanel/value").GetComponent<AorText>();
            m_TimeLabel = transform.Find("root/left/P2/TimePanel/value").GetComponent<AorText>();
            m_OkBtn = transform.Find("root/right/OkBtn").GetComponent<AorButton>();
            m_Select = transform.Find("root/bg/select").gameObject;
            m_OkBtnText = m_OkBtn.GetComponentInChildren<AorText>();

            m_OkBtn.onClick.AddListener(OkBtnClickEvent);
            InitEvent();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DisableEvent();
        }

        private void InitEvent()
        {
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_Change, RefreshByEvent);
        }


        private void DisableEvent()
        {
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_Change, RefreshByEvent);
        }

        private void RefreshByEvent(params object[] args)
        {
            // Events are ignored while the row is hidden or has not been given a team yet.
            if (!gameObject.activeSelf || m_Info == null)
            {
                return;
            }
            if ((args[0] as string) == m_Info.TeamUID)
            {
                // Uses the same layout choice as the setter, by the runtime type of the info.
                if (m_Info is SiegeTeamInfo)
                    RefreshUIForUnion();
                else
                    RefreshUI();
            }
        }


        private void RefreshUI()
        {
            if (m_Info == null)
                return;
            // Dragon-hole teams show the captain's name in the name slot instead of a team name.
            if (m_Info is DragonHoleTeamInfo)
            {
                m_TeamName.text = (m_Info as DragonHoleTeamInfo).CaptainName;
            }
            else
            {
                m_TeamName.text = m_Info.TeamName;
            }
            // Shows current over maximum members, for example "3/5".
            m_PeopleNum.text = m_Info.CurrentTeammateNum + "/" + m_Info.MaxPlayerNum;
            m_PowerNum.text = m_Info.Power.ToString();
            // A limit of 0 shows the Team_50 text. Otherwise the limit is green when the player's
            // level reaches it and red when it does not: a limit of 20 is green at level 25 and
            // red at level 15.
            m_LvLimit.text = m_Info.PlayerLvLimit == 0 ? Lang.get("Team_50") : Lang.get("Team_05",ColorTools.HandlerTextAddColor(PlayerModel.Inst.Lv >= m_Info.PlayerLvLimit ? ColorTools.Qulity_Green : ColorTools.Qulity_red, m_Info.PlayerLvLimit.ToString()));
            m_TimeLabel.text = Lang.get("Team_02", ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Green, TimeUtils.ConvertSecondSTo_h_m_s(m_Info.MarchTime)));
            m_OkBtnText.text = Lang.get(m_Info.IsMyTeam ? "Team_04" : "Team_03");
            m_OkBtn.gameObject.SetActive(true);
            // The selection highlight marks the player's own team. In this layout the button is
            // always shown.
            m_Select.gameObject.SetActive(m_Info.IsMyTeam);
        }

        private void RefreshUIForUnion()
        {
            SiegeTeamInfo info = m_Info as SiegeTeamInfo;
            if (info == null)
                return;
            // The name gets one of two prefixes chosen by IsWaiCheng.
            m_TeamName.text = (info.IsWaiCheng ? Lang.get("Team_47") : Lang.get("Team_48")) + info.TeamName;
            m_PeopleNum.text = info.CurrentTeammateNum + "/" + info.MaxPlayerNum;
            // Power, march time and level limit are shown only for the player's own union. Other
            // unions show Team_49 instead, and the level slot shows the captain's union name.
            m_PowerNum.text = info.IsMyUnion?info.Power.ToString():Lang.get("Team_49");

            if(info.IsMyUnion) m_LvLimit.text = m_Info.PlayerLvLimit == 0 ? Lang.get("Team_50") : Lang.get("Team_05", ColorTools.HandlerTextAddColor(PlayerModel.Inst.Lv >= m_Info.PlayerLvLimit ? ColorTools.Qulity_Green : ColorTools.Qulity_red, m_Info.PlayerLvLimit.ToString()));
            else
                m_LvLimit.text = info.GetMateInfoByUID(info.CaptainUID).TeamateData.UnionName;

            m_TimeLabel.text = info.IsMyUnion ? Lang.get("Team_02", TimeUtils.ConvertSecondSTo_h_m_s(m_Info.MarchTime)) : Lang.get("Team_49");
            m_OkBtnText.text = Lang.get(m_Info.IsMyTeam ? "Team_04" : "Team_03");

            // The button appears for the player's own team or when IsMeetJoinCondition(false)
            // passes. The click path calls it again with true before joining.
            m_OkBtn.gameObject.SetActive(m_Info.IsMyTeam || m_Info.IsMeetJoinCondition(false));
        }

        private void OkBtnClickEvent()
        {
            // The button label set in either refresh matches this branch: Team_04 opens the room,
            // Team_03 tries to join.
            if (m_Info.IsMyTeam)
            {
                MyTeamBtnEvent();
            }
            else
            {
                NoMyTeamBtnEvent();
            }
        }

        private void MyTeamBtnEvent()
        {
           // The team UID is passed as the room window's start argument.
           ShowWindowManager.Instance.OpenUI(Def.eWindowType.TeamRoomWindow,ELoadType.Default,m_Info.TeamUID);
        }

        private void NoMyTeamBtnEvent()
        {
            if (!m_Info.IsMeetJoinCondition(true))
                return;
            // For a MoJing team, while CrystalManager reports IsMax, the join callback runs only
            // after the player confirms the Team_74 prompt. Cancelling does nothing.
            if (m_Info is MoJingTeamInfo && CrystalManager.Instance.IsMax) 
            {
                PopViewManager.Instance.ShowConfirmView2(Lang.get("Team_74"), "", "", false, delegate(object[] arg) {          
                    m_JoinCallBack?.Invoke(m_Info);
                }, null);
            }
            else
                m_JoinCallBack?.Invoke(m_Info);
        }
    }
}
