using System.Collections.Generic;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Time;

namespace GameLib
{
    /// <summary>
    /// The teams the player is in, by team uid. Every change is announced on TeamEvent with the
    /// team uid first: Team_Add (uid, dungeon type or -1), Team_Change, Team_State, Team_Leave
    /// (the player left) and Team_Disbanded (the team ended for the player).
    /// </summary>
    public class TeamMangement
    {
        private static TeamMangement instance;

        public static TeamMangement Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TeamMangement();
                }
                return instance;
            }
        }

        public EventListeners TeamEvent = new EventListeners();

        private Dictionary<string, TeamInfo> mMyTeams = new Dictionary<string, TeamInfo>();
        private long mInvitTime;

        /// <summary>
        /// Set to the unix time of an invite; read as the seconds since the last one.
        /// </summary>
        public long InvitCD
        {
            get { return TimeKit.GetNowUnixTime() - mInvitTime; }
            set { mInvitTime = value; }
        }

        public List<string> MyTeamUIDList
        {
            get { return new List<string>(mMyTeams.Keys); }
        }

        /// <summary>
        /// Keeps the team as one of the player's, replacing an older copy.
        /// </summary>
        public void AddMyTeam(TeamInfo info)
        {
            if (info == null || string.IsNullOrEmpty(info.TeamUID))
            {
                return;
            }
            bool isNew = !mMyTeams.ContainsKey(info.TeamUID);
            mMyTeams[info.TeamUID] = info;
            if (isNew)
            {
                TeamEvent.DispatchEvent(TeamEventEnum.Team_Add, info.TeamUID, info is DragonHoleTeamInfo ? (int)DungeonType.MagicDragonHole : -1);
            }
            else
            {
                TeamEvent.DispatchEvent(TeamEventEnum.Team_Change, info.TeamUID);
            }
        }

        public TeamInfo GetTeamByTeamUID(string teamUID)
        {
            TeamInfo info;
            mMyTeams.TryGetValue(teamUID, out info);
            return info;
        }

        /// <summary>
        /// The team the formation gid marches with, or null.
        /// </summary>
        public TeamInfo GetTeamByGID(string gid)
        {
            foreach (TeamInfo info in mMyTeams.Values)
            {
                if (info.MyGID == gid)
                {
                    return info;
                }
            }
            return null;
        }

        public bool JudgeMyIsCaptainByTeamUID(string teamUID)
        {
            TeamInfo info = GetTeamByTeamUID(teamUID);
            return info != null && info.IsCaptain;
        }

        /// <summary>
        /// The first of the player's teams of the type, or null.
        /// </summary>
        public TeamInfo IsContainInTeamType<T>() where T : TeamInfo
        {
            foreach (TeamInfo info in mMyTeams.Values)
            {
                if (info is T)
                {
                    return info;
                }
            }
            return null;
        }

        /// <summary>
        /// The team leaves the player's teams. showTip shows why; resetFormation sends the
        /// player's formation of the team back to idle.
        /// </summary>
        public void RemoveTeam(string teamUID, LeaveType type, bool showTip = true, bool resetFormation = false)
        {
            TeamInfo info = GetTeamByTeamUID(teamUID);
            if (info == null)
            {
                return;
            }
            mMyTeams.Remove(teamUID);
            if (resetFormation && !string.IsNullOrEmpty(info.MyGID))
            {
                FormationData data;
                if (FormationManager.Instance.FormationDic.TryGetValue(StringUtils.Str2Int(info.MyGID), out data))
                {
                    data.UpdateState(FormationState.Idle);
                }
            }
            if (showTip)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Team_" + type.ToString()), 0.5f);
            }
            TeamEvent.DispatchEvent(type == LeaveType.Leave_01 ? TeamEventEnum.Team_Leave : TeamEventEnum.Team_Disbanded, teamUID);
        }

        public void RemoveTeamByGid(string gid, LeaveType type, bool showTip = true)
        {
            TeamInfo info = GetTeamByGID(gid);
            if (info != null)
            {
                RemoveTeam(info.TeamUID, type, showTip);
            }
        }

        /// <summary>
        /// A member leaves the team; when it is the player, the team ends for the player.
        /// </summary>
        public void RemoveTeamMate(string teamUID, string roleUID)
        {
            TeamInfo info = GetTeamByTeamUID(teamUID);
            if (info == null)
            {
                return;
            }
            if (roleUID == PlayerModel.Inst.Uid)
            {
                RemoveTeam(teamUID, LeaveType.Leave_04);
                return;
            }
            info.RemoveTeamMate(roleUID);
            TeamEvent.DispatchEvent(TeamEventEnum.Team_Change, teamUID);
        }

        public void SetTeanLvLimit(string teamUID, int lv)
        {
            TeamInfo info = GetTeamByTeamUID(teamUID);
            if (info != null)
            {
                info.PlayerLvLimit = lv;
                TeamEvent.DispatchEvent(TeamEventEnum.Team_Change, teamUID);
            }
        }

        public void SetTeamAuto(string teamUID, bool isAuto)
        {
            TeamInfo info = GetTeamByTeamUID(teamUID);
            if (info != null)
            {
                info.IsAutoStart = isAuto;
                TeamEvent.DispatchEvent(TeamEventEnum.Team_Change, teamUID);
            }
        }

        public void SetTeamInfoState(string teamUID, TeamState state)
        {
            TeamInfo info = GetTeamByTeamUID(teamUID);
            if (info != null)
            {
                info.State = state;
                TeamEvent.DispatchEvent(TeamEventEnum.Team_State, teamUID);
            }
        }

        /// <summary>
        /// Adds the player's team of that uid to a view's list when it is of the list's type and
        /// not there yet.
        /// </summary>
        public void AddMyTeamInfoToList<T>(string teamUID, List<T> list) where T : TeamInfo
        {
            T info = GetTeamByTeamUID(teamUID) as T;
            if (info != null && list != null && !list.Exists(t => t.TeamUID == teamUID))
            {
                list.Add(info);
            }
        }

        /// <summary>
        /// Puts the player's current copy of the team in place of the list's.
        /// </summary>
        public void UpdateTeamInfoList<T>(string teamUID, List<T> list) where T : TeamInfo
        {
            T info = GetTeamByTeamUID(teamUID) as T;
            if (info == null || list == null)
            {
                return;
            }
            int index = list.FindIndex(t => t.TeamUID == teamUID);
            if (index >= 0)
            {
                list[index] = info;
            }
        }

        public void RemoveTeamInfoList<T>(string teamUID, List<T> list) where T : TeamInfo
        {
            if (list != null)
            {
                list.RemoveAll(t => t.TeamUID == teamUID);
            }
        }

        /// <summary>
        /// The team from the player's teams, else asked of the server.
        /// </summary>
        public void SendFindTeamInfo(string teamUID, CallBack<TeamInfo> callBack)
        {
            TeamInfo info = GetTeamByTeamUID(teamUID);
            if (info != null)
            {
                callBack(info);
                return;
            }
            GameNetBase.getNet<TeamNet>().GetTeamInfoByTeamUID(teamUID, callBack);
        }

        public void Dispose()
        {
            mMyTeams.Clear();
            instance = null;
        }
    }
}
