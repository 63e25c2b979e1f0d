/*
 * Shows the teams formed for one target and lets the player create a new team or join a listed
 * one. OpenWindow turns a server ErlArray into sorted TeamInfo objects and hands the target, the
 * list and an optional refresh callback to ShowWindowManager; OnStart reads them back by position.
 * The list is then kept current by a 10-second timer that calls the supplied refresh callback, and
 * by team events that either patch one entry or re-request the target's teams. Creating and
 * joining both go through the formation window and end by opening the team room window.
 */
using System;
using System.Collections.Generic;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
    public class TeamCreatWindow : AorWindowBase
    {
        /// <summary>
        /// True between OnEnable and OnDisable; a team-list reply that arrives while it is false is
        /// dropped.
        /// </summary>
        public bool m_IsEnable = true;
        TeamTargetInfoPanel m_InfoPanel;
        MyScrollList m_ScrollList;
        AorButton m_CreatBtn;
        AorButton m_CloseBtn;

        List<TeamInfo> m_TeamInfoList;
        int m_CurrentIndex;

        /// <summary>
        /// The target the window was opened for (start argument 0); its team type decides how
        /// events and joins are handled.
        /// </summary>
        TeamInfo m_CreatInfo;

        static TeamCreatWindow m_View;
        public static TeamCreatWindow View { get { return m_View; } }

        // 传入刷新方法
        CallBack<CallBack<ErlArray>> mRefreshAction;
        

        /// <summary>
        /// Timer callback that asks the supplied refresh callback for fresh data and rebuilds the
        /// list from its reply. The next 10-second timer is added only inside that reply, so a slow
        /// reply delays the following refresh. With no refresh callback, nothing is rescheduled
        /// from here.
        /// </summary>
        void OnTimeRefreshUI()
        {
            // A destroyed Unity object compares equal to null, so a timer firing after destruction
            // stops here.
            if (this == null) {
                return;
            }

            if (mRefreshAction != null) {
                mRefreshAction.Invoke(erlArr => {
                    // 刷新组队数据
                    List<TeamInfo> teamInfolist = new List<TeamInfo>();
                    TeamInfo info = null;
                    // A null or empty reply leaves teamInfolist empty, and the assignment below
                    // still replaces the list, so the window then shows no teams.
                    if (erlArr != null && erlArr.Value.Length != 0) {
                        for (int i = 0; i < erlArr.Value.Length; i++) {
                            info = TeamInfo.GetTeamInfoByErlArray(erlArr.Value[i] as ErlArray);
                            teamInfolist.Add(info);
                            if (info.IsMyTeam) {
                                TeamMangement.Instance.AddMyTeam(info);
                            }
                        }
                        teamInfolist.Sort(new TeamInfoSort());
                    }
                    m_TeamInfoList = teamInfolist;
                    // 刷新 UI
                    RefreshUI();
                    // 10s 后再次刷新
                    TimerManager.AddTimer(10f, OnTimeRefreshUI, true, false);
                });
            }
        }

        bool isRefresh;


        protected override void OnEnable() {
            base.OnEnable();
            m_IsEnable = true;
            TimerManager.RemoveTimer(OnTimeRefreshUI);
            TimerManager.AddTimer(10f, OnTimeRefreshUI, true, false);
        }
        protected override void OnDisable() {
            base.OnDisable();
            m_IsEnable = false;
            TimerManager.RemoveTimer(OnTimeRefreshUI);
        }
        /// <summary>
        /// 添加刷新方法的重载方法
        /// </summary>
        /// <param name="info"></param>
        /// <param name="erlArr"></param>
        /// <param name="_mRefreshAction"></param>
		public static void OpenWindow(TeamInfo info, ErlArray erlArr, CallBack<CallBack<ErlArray>> _mRefreshAction = null)
		{
            // Parsing matches the reply handler in OnTimeRefreshUI: each entry becomes a TeamInfo,
            // the player's own teams are registered with TeamMangement, and the list is sorted
            // with TeamInfoSort.
            List<TeamInfo> teamInfolist = new List<TeamInfo>();
            TeamInfo tempTeam = null;
            if (erlArr != null && erlArr.Value.Length != 0)
            {
                for (int i = 0; i < erlArr.Value.Length; i++)
                {
                    tempTeam = TeamInfo.GetTeamInfoByErlArray(erlArr.Value[i] as ErlArray);
                    teamInfolist.Add(tempTeam);
                    if (tempTeam.IsMyTeam)
                    {
                        TeamMangement.Instance.AddMyTeam(tempTeam);
                    }
                }
                teamInfolist.Sort(new TeamInfoSort());
            }
            // OnStart reads these start arguments by position: 0 is the target, 1 the list and 2
            // the optional refresh callback.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.TeamCreatWindow, ELoadType.Default, info, teamInfolist, _mRefreshAction);				
				}

				public override void OnAwake()
				{
            base.OnAwake();

            m_View = this;

            m_InfoPanel = transform.Find("root/content/leftInfo").GetComponent<TeamTargetInfoPanel>();
            m_ScrollList = transform.Find("root/content/rightInfo/ScrollList").GetComponent<MyScrollList>();

            m_CreatBtn = transform.Find("root/content/leftInfo/CreatBtn").GetComponent<AorButton>();
            m_CloseBtn = transform.Find("root/closeBtn").GetComponent<AorButton>();

            m_CloseBtn.onClick.AddListener(CloseBtnClickEvent);
            m_CreatBtn.onClick.AddListener(CreatBtnClickEvent);

        }

        protected override void OnStart()
        {
            base.OnStart();
            // args[2] is optional, so callers that pass only a target and a list get no timed
            // refresh from here.
            object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.TeamCreatWindow);
            m_CreatInfo = args[0] as TeamInfo;
            m_TeamInfoList = args[1] as List<TeamInfo>;
            if(args.Length > 2)
            {
                mRefreshAction = args[2] as CallBack<CallBack<ErlArray>>;
            }
            RefreshUI();
            // The timer starts here only when a refresh callback was supplied, though OnEnable
            // adds one regardless.
            if (mRefreshAction != null)
            {
                TimerManager.RemoveTimer(OnTimeRefreshUI);
                TimerManager.AddTimer(10f, OnTimeRefreshUI, true, false);
            }

            // All five team events go to the same handler, and OnDestroy removes the same five, so
            // any event added here needs a matching removal there.
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_Refresh, RefreshTeamInfoList);
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_Disbanded, RefreshTeamInfoList);
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_Leave, RefreshTeamInfoList);
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_Change, RefreshTeamInfoList);
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_State, RefreshTeamInfoList);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_Refresh, RefreshTeamInfoList);
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_Disbanded, RefreshTeamInfoList);
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_Leave, RefreshTeamInfoList);
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_Change, RefreshTeamInfoList);
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_State, RefreshTeamInfoList);
            TimerManager.RemoveTimer(OnTimeRefreshUI);
            mRefreshAction = null;
            m_View = null;
        }

        void RefreshTeamInfoList(params object[] obj)
        {
            // This flag is set while a GetPointTeamInfo request is outstanding, so events arriving
            // meanwhile are ignored instead of sending more requests.
            if (isRefresh) {
                return;
            }
            // Update TeamList
            if (m_CreatInfo.Sample.TeamType == 5) {
                // For team type 5 the first event argument is read as the team UID. Only that
                // entry is replaced with TeamMangement's copy and re-sorted, and a UID not in the
                // list changes nothing.
                string teamUID = (string)obj[0];
                int index = m_TeamInfoList.FindIndex(v => v.TeamUID.Equals(teamUID));
                if (index != -1) {
                    m_TeamInfoList[index] = TeamMangement.Instance.GetTeamByTeamUID(teamUID);
                    m_TeamInfoList.Sort(new TeamInfoSort());
                    RefreshUI();
                }
            }
            else {
                isRefresh = true;
                // Other team types re-request the whole list for the target tile, addressed by the
                // string MapUtils.UVToStr builds from its coordinates.
                GameNetBase.getNet<TeamNet>().GetPointTeamInfo(m_CreatInfo.Sample.TeamType, MapUtils.UVToStr(m_CreatInfo.Target.u, m_CreatInfo.Target.v), erlarr => {
                    if (!m_IsEnable) return;
                    m_TeamInfoList = new List<TeamInfo>();
                    TeamInfo info = null;
                    // Both branches redraw and clear the flag; an empty reply leaves the freshly
                    // created list empty.
                    if(erlarr != null && erlarr.Value.Length != 0)
                    {
                        for (int i = 0; i < erlarr.Value.Length; i++)
                        {
                            info = TeamInfo.GetTeamInfoByErlArray(erlarr.Value[i] as ErlArray);
                            m_TeamInfoList.Add(info);
                            if (info.IsMyTeam)
                            {
                                TeamMangement.Instance.AddMyTeam(info);
                            }
                        }
                        m_TeamInfoList.Sort(new TeamInfoSort());
                        RefreshUI();
                        isRefresh = false;
                    }
                    else
                    {
                        RefreshUI();
                        isRefresh = false;
                    }
                    
                });
            }
        }

        void RefreshUI()
        {
            if(this == null || this.gameObject == null)
            {
                return;
            }
            UIUtils.SetButtonGray(m_CreatBtn, !m_CreatInfo.TeamSampleConfig.IsMeetJoinCondition(false));
            m_InfoPanel.Data = m_CreatInfo;
            m_ScrollList.StartUpdataDragInfo(m_TeamInfoList.Count, RefreshItem, "TSUprefabs/TeamCreatWindow/TeamItem", m_CurrentIndex);
        }

        void RefreshItem(Transform tran, int index)
        {
            m_TeamItem = tran.GetComponent<TeamItem>();
            if(m_TeamItem == null)
            {
                m_TeamItem = tran.gameObject.AddComponent<TeamItem>();
            }
            m_TeamItem.Info = m_TeamInfoList[index];
            m_TeamItem.m_JoinCallBack = JoinEvent;
            m_TeamItem.m_DetailInfoCall = () => { CloseBtnClickEvent(); };

        }

        /// <summary>
        /// Inserts or replaces one team by TeamUID, then re-sorts and redraws. With teams A and B
        /// listed, an info carrying B's UID replaces B, while one with a new UID C is appended and
        /// then placed by TeamInfoSort.
        /// </summary>
        public void RefreshTeamInfo(TeamInfo info)
        {
            int index = m_TeamInfoList.FindIndex(p => p.TeamUID == info.TeamUID);
            if (index != -1)
            {
                m_TeamInfoList[index] = info;
            }
            else
            {
                m_TeamInfoList.Add(info);
            }
            m_TeamInfoList.Sort(new TeamInfoSort());
            RefreshUI();
        }

        /// <summary>
        /// 点击创建组队信息的事件
        /// </summary>
        void CreatBtnClickEvent()
        {
            // Nothing happens unless the target's create condition holds.
            if (!m_CreatInfo.IsMeetCreatCondition(true))
            {
                return;
            }
            // 进入阵形选择界面
            CallBack<int> call = null;
            // For a MoJingTeamInfo target while CrystalManager reports IsMax, the player must
            // accept a confirmation dialog before the formation window opens; otherwise it opens
            // at once. Both paths pass SelectFormationCall as the result callback.
            if (m_CreatInfo is MoJingTeamInfo && CrystalManager.Instance.IsMax) {
                PopViewManager.Instance.ShowConfirmView2(Lang.get("Team_74"), "", "", false, (object[] arg) => {
                    call = SelectFormationCall;
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default, FormationShowViewType.SelectFormationWindow, OpenSelectFormationType.JiJie, m_CreatInfo, call);
                }, null);
            }
            else {
                call = SelectFormationCall;
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default, FormationShowViewType.SelectFormationWindow, OpenSelectFormationType.JiJie, m_CreatInfo, call);
            }
        }

        /// <summary>
        /// 选择阵形完成之后的回调
        /// </summary>
        /// <param name="index"></param>
        void SelectFormationCall(int index)
        {
            // index is the formation chosen in the formation window; the team is created with it,
            // and ParseTeamInfo receives the new team's UID.
            FormationData formationData = FormationManager.Instance.FormationDic[index];
            m_CreatInfo.CreatTeam(formationData, ParseTeamInfo);
        }

        /// <summary>
        /// 解析服务器 创建组队 后返回的 TeamInfo
        /// </summary>
        /// <param name="teamUID"></param>
        void ParseTeamInfo(string teamUID)
        {
            // Opens the room for the given team UID and closes this window from the callback
            // handed to OpenUI.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.TeamRoomWindow.ToString(), false, () =>
            {
                Close();
            }, ELoadType.Default, teamUID);
        }

        public void CloseBtnClickEvent() {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.TeamCreatWindow);
        }

        TeamItem m_TeamItem;

        void JoinEvent(TeamInfo info)
        {
            CallBack<int> call = SelectFormation;
            // The chosen team is kept for SelectFormation, which runs later when the formation
            // window reports a choice.
            m_TemInfo = info;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default, FormationShowViewType.SelectFormationWindow, OpenSelectFormationType.JiJie, info, call);
        }

        TeamInfo m_TemInfo;

        void SelectFormation(int index)
        {
            FormationData data = FormationManager.Instance.FormationDic[index];
            // The join request is sent only from the success callback of the formation state
            // check.
            MapFuncMenuManage.Inst.ForamtionStateCheck(data, PlayerMapFunc.JiJieGongJi, () => {
                // The join call depends on this window's target type, not on the chosen team: type
                // 5 uses JoinMagicTeam and the others use JoinTeam, and both continue in
                // ParseTeamInfo.
                if (m_CreatInfo.Sample.TeamType == 5) {
                    GameNetBase.getNet<TeamNet>().JoinMagicTeam(m_TemInfo.TeamUID, data.id.ToString(), ParseTeamInfo);
                }
                else {
                    GameNetBase.getNet<TeamNet>().JoinTeam(m_TemInfo.TeamUID, data.id.ToString(), ParseTeamInfo);
                }
            }, null);
        }

    }
}
