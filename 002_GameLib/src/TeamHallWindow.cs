/*
 * Lists the map targets on the left and the teams for the selected target on the right. Targets
 * come from TeamSearch for the window's type. Each target's teams are fetched with
 * GetPointTeamInfo on first selection and cached in m_InfoDic under the tile's coordinate string.
 * Team events clear both lists and fetch the targets again, and selecting a target in
 * TeamHallTargetItem calls back into RefreshTeamItem. Joining a team goes through the formation
 * window and ends in the team room window.
 */
using System;
using System.Collections.Generic;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Enent;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
    public class TeamHallWindow : AorWindowBase
    {
        string TARGETITEM_PATH = "TSUprefabs/TeamHallWindow/TeamTargetItem";
        string TEAMITEM_PATH = "TSUprefabs/TeamHallWindow/TeamItem";

        MyScrollList m_TargetScrollList;
        MyScrollList m_TeamScrollList;
        AorButton m_CloseBtn;

        List<MapTileData> m_TargetList;
        /// <summary>
        /// Cache of team lists keyed by tile coordinate string; a missing entry means the tile has
        /// not been fetched yet.
        /// </summary>
        Dictionary<string, List<TeamInfo>> m_InfoDic;

        int m_TargetIndex;
        /// <summary>
        /// Row index last filled in the team list, reused as the list's start index on the next
        /// rebuild.
        /// </summary>
        int m_InfoIndex;
        /// <summary>
        /// Search type, replaced by start argument 1, which must be a boxed int for the cast in
        /// OnStart.
        /// </summary>
        int m_Type = 1;

        string m_MapTileUid;

        static TeamHallWindow m_View;
        public static TeamHallWindow View { get { return m_View; } }

        public static void OpenWindow(int type)
        {
            GameNetBase.getNet<TeamNet>().TeamSearch(type, arr => {
                List<MapTileData> _List = null;
                if (arr != null && arr.Value.Length != 0){
                    _List = MapNet.HandleMapInfo(arr);
                }
                // A null or empty reply still opens the window, with an empty target list.
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.TeamHallWindow, ELoadType.Default, _List ?? new List<MapTileData>(), type);
            });
        }

        public override void OnAwake()
        {
            base.OnAwake();

            m_View = this;

            m_TargetScrollList = transform.Find("root/content/leftInfo/ScrollList").GetComponent<MyScrollList>();
            m_TeamScrollList = transform.Find("root/content/rightInfo/ScrollList").GetComponent<MyScrollList>();

            m_CloseBtn = transform.Find("root/closeBtn").GetComponent<AorButton>();

            m_CloseBtn.onClick.AddListener(CloseWindow);

            // Subscribed here and removed in OnDestroy; all four events go to OnEvent.
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_Disbanded, OnEvent);
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_State, OnEvent);
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_Change, OnEvent);
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_Leave, OnEvent);
        }

        protected override void OnStart()
        {
            base.OnStart();
            object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.TeamHallWindow);
            m_TargetList = args[0] as List<MapTileData>;
            m_Type = (int)args[1];
            RefreshUI();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_View = null;
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_Disbanded, OnEvent);
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_State, OnEvent);
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_Change, OnEvent);
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_Leave, OnEvent);
        }

        /// <summary>
        /// Any of these team events discards the cached targets and team lists and fetches the
        /// targets again, so older team lists are not shown.
        /// </summary>
        void OnEvent(params object[] obj)
        {
            if (m_TargetList != null)
            {
                m_TargetList.Clear();
            }
            if (m_InfoDic != null)
            {
                m_InfoDic.Clear();
            }

            GetTargetList();
        }
        

        void RefreshUI()
        {

            RefreshTarget();
        }

        void GetTargetList()
        {
            // Also called when a target's team query comes back empty, so the target list is
            // reloaded after a target turns out to have no teams.
            GameNetBase.getNet<TeamNet>().TeamSearch(m_Type, arr => {
                // A destroyed Unity object compares equal to null, so a reply arriving after the
                // window is gone is dropped.
                if (this == null || this.gameObject == null)
                {
                    return;
                }
                if (arr != null && arr.Value.Length != 0)
                {
                    // An empty reply empties m_TargetList, so the view shows no targets.
                    m_TargetList = MapNet.HandleMapInfo(arr);
                }
                else if (m_TargetList != null)
                {
                    m_TargetList.Clear();
                }
                RefreshTarget();
            });
        }

        void RefreshTarget()
        {
            // Keeps the selection inside the list: with 3 targets an index of 5 becomes 2, and
            // with none, Max(0, -1) gives 0.
            m_TargetIndex = Mathf.Clamp(m_TargetIndex, 0, Mathf.Max(0, m_TargetList.Count - 1));
            if (m_TargetList != null && m_TargetList.Count > 0)
            {
                // ChooseTarget is set before the list is rebuilt so that each item can decide its
                // highlight while being filled.
                TeamHallTargetItem.ChooseTarget = MapUtils.UVToStr(m_TargetList[m_TargetIndex].u, m_TargetList[m_TargetIndex].v);
            }

            m_TargetScrollList.StartUpdataDragInfo(m_TargetList.Count, RefreshTargetItem, TARGETITEM_PATH, m_TargetIndex);
            // With no targets, the right list is emptied through RefreshTeamItem(null).
            if(m_TargetList.Count > 0 && m_TargetList[m_TargetIndex] != null)
            {
                RefreshTeamItem(m_TargetList[m_TargetIndex]);
            }
            else
            {
                RefreshTeamItem(null);
            }
        }

        /// <summary>
        /// Item选择的方法
        /// </summary>
        /// <param name="data"></param>
        /// <param name="index"></param>
        public void RefreshTeamItem(MapTileData data, int index)
        {
            m_TargetIndex = index;
            // ChooseTarget is taken from m_TargetList at the given index rather than from data, so
            // both must describe the same tile.
            TeamHallTargetItem.ChooseTarget = MapUtils.UVToStr(m_TargetList[m_TargetIndex].u, m_TargetList[m_TargetIndex].v);
            RefreshTeamItem(data);
        }

		public void RefreshTeamItem(MapTileData data)
		{
            if (m_InfoDic == null) m_InfoDic = new Dictionary<string, List<TeamInfo>>();
            
            // A null target, or one without TeamConfig, clears m_MapTileUid, which RefreshTeam
            // treats as zero teams.
            if (data == null || data.TeamConfig == null) {
                m_MapTileUid = "";
                RefreshTeam();
                return;
            }

            m_MapTileUid = MapUtils.UVToStr(data.u, data.v);

            // Cached lists are shown without a request.
            if (m_InfoDic.ContainsKey(m_MapTileUid) && m_InfoDic[m_MapTileUid] != null)
            {
                RefreshTeam();  
                return;
            }

            TeamSampleConfig config = data.TeamConfig;
            // The tile string is captured so that a reply for a tile the player has since left is
            // cached under its own key but not displayed.
            string tileUid = m_MapTileUid;
            GameNetBase.getNet<TeamNet>().GetPointTeamInfo(config.TeamType, tileUid, arr => {
                if (this == null || this.gameObject == null)
                {
                    return;
                }
                List<TeamInfo> infoList = new List<TeamInfo>();
                
                if (arr != null && arr.Value.Length != 0)
                {
                    TeamInfo info;
                    for (int i = 0; i < arr.Value.Length; i++)
                    {
                        info = TeamInfo.GetTeamInfoByErlArray(arr.Value[i] as ErlArray);
                        infoList.Add(info);
                        if (info.IsMyTeam)
                        {
                            // OnEvent is detached from Team_Change while the own team is
                            // registered, so any Team_Change raised during AddMyTeam does not
                            // clear and reload the hall.
                            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_Change, OnEvent);
                            TeamMangement.Instance.AddMyTeam(info);
                            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_Change, OnEvent);
                        }
                    }
                }
                if(infoList.Count > 0){
                    infoList.Sort(new TeamInfoSort());
                    m_InfoDic[tileUid] = infoList;
                    if (tileUid == m_MapTileUid) RefreshTeam();
                }
                else
                {
                    // An empty result is not cached; the target list is fetched again instead, and
                    // the tile is queried anew the next time it is selected.
                    GetTargetList();
                }
            });
        }

        TeamHallTargetItem m_TempTargetInfo;
        void RefreshTargetItem(Transform tran, int index)
        {
            m_TempTargetInfo = tran.GetComponent<TeamHallTargetItem>();
            // The index is set before TargetData, whose setter redraws the item, so a click on the
            // item reports this row.
            m_TempTargetInfo.SetIndex(index);
            m_TempTargetInfo.TargetData = m_TargetList[index];
        }

        void RefreshTeam()
        {
            if (m_MapTileUid == "") {
                // An empty tile string shows zero rows; otherwise the count comes from the cache,
                // which must already hold the tile.
                m_TeamScrollList.StartUpdataDragInfo(0, RefreshTeamItem, TEAMITEM_PATH, m_InfoIndex);
            }else{
                m_TeamScrollList.StartUpdataDragInfo(m_InfoDic[m_MapTileUid].Count, RefreshTeamItem, TEAMITEM_PATH, m_InfoIndex);
            }

        }

        TeamItem m_TempTeamItem;
        /// <summary>
        /// Fills one team row; the scroll list calls this (Transform, int) overload, not the
        /// MapTileData ones.
        /// </summary>
        void RefreshTeamItem(Transform tran, int index)
        {
            m_InfoIndex = index;
            List<TeamInfo> infos;
            // Rows are left unfilled when the current tile has no cached list.
            if (!m_InfoDic.TryGetValue(m_MapTileUid, out infos)) return;
            m_TempTeamItem = tran.GetComponent<TeamItem>();
            m_TempTeamItem.Info = infos[index];
            m_TempTeamItem.m_JoinCallBack = JoinEvent;
        }

        void CloseWindow()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.TeamHallWindow);
        }

        void JoinEvent(TeamInfo info)
        {
            CallBack<int> call = SelectFormation;
            m_TemInfo = info;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default, FormationShowViewType.SelectFormationWindow, OpenSelectFormationType.JiJie, info, call);
        }

        TeamInfo m_TemInfo;

        /// <summary>
        /// Unlike the create window, the hall always sends JoinTeam once the formation state check
        /// passes.
        /// </summary>
        void SelectFormation(int index)
        {
            FormationData data = FormationManager.Instance.FormationDic[index];
            MapFuncMenuManage.Inst.ForamtionStateCheck(data, PlayerMapFunc.JiJieGongJi, () => {
                GameNetBase.getNet<TeamNet>().JoinTeam(m_TemInfo.TeamUID, data.id.ToString(), ParseTeamInfo);
            }, null);
        }

        void ParseTeamInfo(string teamUID)
        {
            // The hall closes right after asking for the room window.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.TeamRoomWindow, ELoadType.Default, teamUID);
            CloseWindow();
        }
    }
}
