/*
 * Sends team requests to the game server and applies the replies to the client's shared team
 * state. Each public request method builds an ErlKVMessage from an API path and adds string-valued
 * parameters. It hands the message to Access with a reply handler. That handler does nothing
 * unless the state is Succeed; otherwise it reads the reply's "msg" value, updates singletons such
 * as TeamMangement.Instance, PlayerModel, MagicDragonHoleModel, BagManager or FormationManager,
 * and then invokes the caller's callback. The "concentrate" endpoints and the "cave_port"
 * endpoints share this shape, and cave_port teams are parsed as TeamTypeEnum.dragonHole. The
 * private Add* and MagicDragonHoleTeamInfo subscriptions are made only through RegisterPush, so
 * server-pushed changes reach the same TeamMangement state only after that call.
 */
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;

namespace GameLib
{


    /// <summary>
    /// Has no fields of its own. All state it reads or writes lives in singletons, so every
    /// instance updates the same team, player, bag and formation data.
    /// </summary>
    public class TeamNet : GameNetBase{

        /// <summary>
        /// Sends the search type as a decimal string. The callback receives "msg" cast to ErlArray,
        /// which is null if the reply is not an array. Parsing the entries is left to the caller,
        /// and callBack may be omitted.
        /// </summary>
        public void TeamSearch(int type,CallBack<ErlArray> callBack = null)
        {
            string api = "/game/concentrate/get_search_info";
            ErlKVMessage package = new ErlKVMessage(api);
            package.AddValue("type", new ErlString(type.ToString()));
            // Every reply handler in this class has the same guard. On any state other than
            // Succeed it returns before the callback, so callers get no signal of failure, except
            // where JoinTeam and JoinMagicTeam dispatch an event.
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                ErlKVMessage msg = obj as ErlKVMessage;
                callBack?.Invoke(msg.GetValue("msg") as ErlArray);
            });
        }

        /// <summary>
        /// Sends type and point to get_team_info. The raw "msg" array goes straight to the callback
        /// with no parsing and no change to local state.
        /// </summary>
        public void GetPointTeamInfo(int type, string point, CallBack<ErlArray> callBack)
        {
            string api = "/game/concentrate/get_team_info";
            ErlKVMessage package = new ErlKVMessage(api);
            package.AddValue("type", new ErlString(type.ToString()));
            package.AddValue("point", new ErlString(point));
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlType val = msg.GetValue("msg");
                callBack?.Invoke(val as ErlArray);
            });
        }

        /// <summary>
        /// Creates a concentrate team at point_id using formation gid. An array reply is parsed
        /// into a TeamInfo and registered as the player's own team. The Res_Pvp cost is then taken
        /// locally, and the callback receives the new TeamUID. A reply that is not an array changes
        /// nothing and skips the callback.
        /// </summary>
        public void CreateTeam(int type,string point,string gid, CallBack<string> callBack)
        {
            string api = "/game/concentrate/create";
            ErlKVMessage package = new ErlKVMessage(api);
            package.AddValue("type", new ErlString(type.ToString()));
            package.AddValue("point_id", new ErlString(point));
            package.AddValue("gid", new ErlString(gid));
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlArray val = msg.GetValue("msg") as ErlArray;
                if (val != null)
                {
                    TeamInfo teamInfo = TeamInfo.GetTeamInfoByErlArray(val);
                    TeamMangement.Instance.AddMyTeam(teamInfo);

                    // The amount deducted comes from the parsed team's config, not from the
                    // request arguments. So the local charge follows whatever team the server
                    // returned.
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Pvp, teamInfo.TeamSampleConfig.CostNum);
                   
                    callBack?.Invoke(teamInfo.TeamUID);
                }
            });
        }
        /// <summary>
        /// Same flow as the other CreateTeam overload, plus town_fight_type. iswai true sends "1"
        /// and false sends "2"; for example, CreateTeam(1, "p", "3", false, cb) posts
        /// town_fight_type "2".
        /// </summary>
        public void CreateTeam(int type, string point, string gid,bool iswai, CallBack<string> callBack)
        {
            string api = "/game/concentrate/create";
            ErlKVMessage package = new ErlKVMessage(api);
            package.AddValue("type", new ErlString(type.ToString()));
            package.AddValue("point_id", new ErlString(point));
            package.AddValue("gid", new ErlString(gid));
            package.AddValue("town_fight_type", new ErlString(iswai? "1" : "2"));
             
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlArray val = msg.GetValue("msg") as ErlArray;
                if (val != null)
                {
                    TeamInfo teamInfo = TeamInfo.GetTeamInfoByErlArray(val);
                    TeamMangement.Instance.AddMyTeam(teamInfo);
                     
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Pvp, teamInfo.TeamSampleConfig.CostNum);

                    callBack?.Invoke(teamInfo.TeamUID);
                }
            });
        }

        /// <summary>
        /// Joins an existing team with formation gid. Success follows the CreateTeam path: the
        /// reply array is parsed, added as the player's team, the Res_Pvp cost is deducted and the
        /// TeamUID is returned.
        /// </summary>
        public void JoinTeam(string teamId,string gid, CallBack<string> callBack)
        {
            string api = "/game/concentrate/join";
            ErlKVMessage package = new ErlKVMessage(api);
            package.AddValue("team_id", new ErlString(teamId));
            package.AddValue("gid", new ErlString(gid));
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    // A failed join dispatches Team_Refresh on TeamMangement's event before
                    // returning, so listeners can reload what they show. The callback is not
                    // invoked.
                    TeamMangement.Instance.TeamEvent.DispatchEvent(TeamEventEnum.Team_Refresh);
                    return;
                }
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlArray val = msg.GetValue("msg") as ErlArray;
                if (val != null)
                {
                   
                    TeamInfo teamInfo = TeamInfo.GetTeamInfoByErlArray(val);
                    TeamMangement.Instance.AddMyTeam(teamInfo);
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Pvp, teamInfo.TeamSampleConfig.CostNum);

                    callBack?.Invoke(teamInfo.TeamUID);
                }
            });
        }

        /// <summary>
        /// A plain "ok" reply stamps InvitCD with the current Unix time. MagicTeamInvite writes the
        /// same field, so an invite in either flow sets one shared timestamp.
        /// </summary>
        public void TeamInvite(string teamId, CallBack callBack)
        {
            string api = "/game/concentrate/send_invite";
            ErlKVMessage package = new ErlKVMessage(api);
            package.AddValue("team_id", new ErlString(teamId));
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlType val = msg.GetValue("msg");
                if (val.GetValueString() == "ok") {
                    TeamMangement.Instance.InvitCD = TimeKit.GetNowUnixTime();
                    callBack?.Invoke();
                }
            });
        }

        /// <summary>
        /// The level is sent as a string, and the reply is expected as ["ok", level]. The stored
        /// limit is parsed from the reply's second element, not from lv. For example, requesting 30
        /// with a reply of ["ok","25"] stores 25.
        /// </summary>
        public void TeamSetLvLimit(string teamId,int lv, CallBack callBack)
        {
            string api = "/game/concentrate/set_level_limit";
            ErlKVMessage package = new ErlKVMessage(api);
            package.AddValue("team_id", new ErlString(teamId));
            package.AddValue("level", new ErlString(lv.ToString()));
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlType val = msg.GetValue("msg");
                ErlArray v=val as ErlArray;
                if (v!=null&&v.Value[0].GetValueString()== "ok")
                {
                    TeamMangement.Instance.SetTeanLvLimit(teamId, StringUtils.Str2Int(v.Value[1].GetValueString()));
                    callBack?.Invoke();
                }
            });
        }

        /// <summary>
        /// The flag is sent as "1" or "0". When the reply is ["ok", x], the team's auto setting
        /// becomes true only when x is "1"; any other x stores false.
        /// </summary>
        public void TeamSetAutoMarch(string teamId,bool isAuto, CallBack callBack)
        {
            string api = "/game/concentrate/set_auto_marching";
            ErlKVMessage package = new ErlKVMessage(api);
            package.AddValue("team_id", new ErlString(teamId));
            package.AddValue("auto_marching", new ErlString((isAuto?1:0).ToString()));
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlType val = msg.GetValue("msg");
                ErlArray v = val as ErlArray;
                if (v != null && v.Value[0].GetValueString() == "ok") {
                    TeamMangement.Instance.SetTeamAuto(teamId, v.Value[1].GetValueString() == "1");
                    callBack?.Invoke();
                }
            });
        }

        /// <summary>
        /// Leaves the team. The reply comes in two shapes. A plain "ok" removes the team with
        /// Leave_01. An array starting with "ok" removes it with Leave_03. Any other reply leaves
        /// the team as it is.
        /// </summary>
        public void TeamExit(string teamId, CallBack callBack)
        {
            string api = "/game/concentrate/exit";
            ErlKVMessage package = new ErlKVMessage(api);
            package.AddValue("team_id", new ErlString(teamId));
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlType val = msg.GetValue("msg");
                if (val != null && val.GetValueString()== "ok")
                {
                    TeamInfo teamInfo = TeamMangement.Instance.GetTeamByTeamUID(teamId);
                    TeamMangement.Instance.RemoveTeam(teamId, LeaveType.Leave_01);
                    callBack?.Invoke();
                }
                else if (val is ErlArray)
                {
                    ErlArray v = val as ErlArray;
                    if (v.Value[0].GetValueString() == "ok")
                    {
                        TeamInfo teamInfo = TeamMangement.Instance.GetTeamByTeamUID(teamId);
                        TeamMangement.Instance.RemoveTeam(teamId, LeaveType.Leave_03);
                        callBack?.Invoke();
                    }
                }

            });
        }

        /// <summary>
        /// Kicks a member. The reply is expected as ["ok", removedRoleUid], and the role uid is
        /// taken from the reply rather than from the argument. A reply that is not an array keeps
        /// the member.
        /// </summary>
        public void TeamKick(string teamId,string roleUid, CallBack callBack)
        {
            string api = "/game/concentrate/kick";
            ErlKVMessage package = new ErlKVMessage(api);
            package.AddValue("team_id", new ErlString(teamId));
            package.AddValue("role_uid", new ErlString(roleUid));
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlArray val = msg.GetValue("msg") as ErlArray;
                if (val != null && val.Value[0].GetValueString()== "ok")
                {
                    TeamMangement.Instance.RemoveTeamMate(teamId, val.Value[1].GetValueString());
                    callBack?.Invoke();
                }
            });
        }

        /// <summary>
        /// On a plain "ok" the team is set to TeamState.Lock locally, and the callback runs. The
        /// same state field can also change through the concentrate_team_state push handled in
        /// AddTeamStateChange.
        /// </summary>
        public void TeamMarch(string teamId, CallBack callBack)
        {
            string api = "/game/concentrate/marching";
            ErlKVMessage package = new ErlKVMessage(api);
            package.AddValue("team_id", new ErlString(teamId));
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlType val = msg.GetValue("msg");
                if (val.GetValueString()== "ok")
                {
                    TeamMangement.Instance.SetTeamInfoState(teamId, TeamState.Lock);
                    callBack?.Invoke();
                }
            });
        }
        
        /// <summary>
        /// Fetches one concentrate team and parses it for the callback without adding it to
        /// TeamMangement. Storing it is left to the caller.
        /// </summary>
        public void GetTeamInfoByTeamUID(string teamId, CallBack<TeamInfo> callBack)
        {
            string api = "/game/concentrate/get_team";
            ErlKVMessage package = new ErlKVMessage(api);
            package.AddValue("team_id", new ErlString(teamId));
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlArray val = msg.GetValue("msg") as ErlArray;
                if (val != null)
                {
                    TeamInfo teamInfo = TeamInfo.GetTeamInfoByErlArray(val);
                    callBack?.Invoke(teamInfo);
                }
                else
                {
                    // A reply that is not an array shows the localized "Team_26" float message for
                    // 0.5f and skips the callback.
                    PopViewManager.Instance.ShowFloatView(Lang.get("Team_26"), 0.5f);
                }
            });
        }

        /// <summary>
        /// Sends only the API path with no parameters. Like TeamSearch, it forwards the raw array,
        /// or null, to the callback.
        /// </summary>
        public void GetMagicDragonHoleAllTeamInfo(CallBack<ErlArray> callBack)
        {
            string api = "/game/cave_port/get_cave_teams";
            ErlKVMessage package = new ErlKVMessage(api);
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlType val = msg.GetValue("msg");
                callBack?.Invoke(val as ErlArray);
            });
        }
        /// 龙洞组队Getinfo
        public void GetMagicTeamInfoByTeamUID(string teamId, CallBack<DragonHoleTeamInfo> callBack)
        {
            // The reply is parsed as a dragonHole team. The result is cast with as, so the
            // callback receives null if the parsed object is not a DragonHoleTeamInfo. Not
            // registered in TeamMangement; a non-array reply shows the same "Team_26" float
            // message as GetTeamInfoByTeamUID.
            string api = "/game/cave_port/get_cave_team";
            ErlKVMessage package = new ErlKVMessage(api);
            package.AddValue("team_id", new ErlString(teamId));
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlArray val = msg.GetValue("msg") as ErlArray;
                if (val != null)
                {
                    TeamInfo teamInfo = TeamInfo.GetTeamInfoByErlArray(TeamTypeEnum.dragonHole,val,false);                    
                    callBack?.Invoke(teamInfo as DragonHoleTeamInfo);
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Team_26"), 0.5f);
                }
            });
        }
        /// 龙洞组队开始战斗
        public void MagicTeamMarch(string teamId, CallBack callBack)
        {
            // Unlike TeamMarch, which locks the team, a successful cave fight removes the team
            // from local state. It uses Leave_04 with the extra argument false, then runs the
            // callback.
            string api = "/game/cave_port/fight";
            ErlKVMessage package = new ErlKVMessage(api);
            package.AddValue("team_id", new ErlString(teamId));
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlType val = msg.GetValue("msg");
                if (val.GetValueString()== "ok")
                {
                    TeamMangement.Instance.RemoveTeam(teamId, LeaveType.Leave_04, false);
                    callBack?.Invoke();
                }
            });
        }
        ////将一名队员移出队伍 仅限队长操作 ok成功 其他报错
        public void MagicTeamKick(string teamId, string roleUid, CallBack callBack)
        {
            // Same reply handling as TeamKick. The member removed is the uid in the reply's second
            // element, not necessarily roleUid.
            string api = "/game/cave_port/kick";
            ErlKVMessage package = new ErlKVMessage(api);
            package.AddValue("team_id", new ErlString(teamId));
            package.AddValue("role_uid", new ErlString(roleUid));
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlArray val = msg.GetValue("msg") as ErlArray;
                if (val != null && val.Value[0].GetValueString()== "ok")
                {
                    TeamMangement.Instance.RemoveTeamMate(teamId, val.Value[1].GetValueString());
                    callBack?.Invoke();
                }
            });
        }
        //// 离开组队工作台 ok成功 其他报错
        public void MagicDragonTeamExit(string teamId, CallBack callBack)
        {
            // On "ok" the leave type depends on the player's role. A non-captain leaves with
            // Leave_01 and two extra true arguments, and the captain's team goes with Leave_03.
            string api = "/game/cave_port/quit";
            ErlKVMessage package = new ErlKVMessage(api);
            package.AddValue("team_id", new ErlString(teamId));
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlType val = msg.GetValue("msg");
                if (val.GetValueString()== "ok")
                {
                    // The captain check runs before RemoveTeam. Removing first could leave
                    // JudgeMyIsCaptainByTeamUID without the team it looks up.
                    if (!TeamMangement.Instance.JudgeMyIsCaptainByTeamUID(teamId))
                    {
                        TeamMangement.Instance.RemoveTeam(teamId, LeaveType.Leave_01,true,true);
                    }
                    else
                    {
                        TeamMangement.Instance.RemoveTeam(teamId, LeaveType.Leave_03);
                    }
                    callBack?.Invoke();
                    // Undoes the usedChallengeNum increment made by CreateTeamInDragonHole or
                    // JoinMagicTeam. It runs after the callback, so the callback still sees the
                    // count before the decrement.
                    MagicDragonHoleModel.Inst.usedChallengeNum -= 1;
                }
            });
        }

        /// <summary>
        /// Cave counterpart of TeamInvite. It stamps the shared InvitCD on "ok".
        /// </summary>
        public void MagicTeamInvite(string teamId, CallBack callBack)
        {
            string api = "/game/cave_port/send_invite";
            ErlKVMessage package = new ErlKVMessage(api);
            package.AddValue("team_id", new ErlString(teamId));
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlType val = msg.GetValue("msg");
                if (val.GetValueString()== "ok")
                {
                    TeamMangement.Instance.InvitCD = TimeKit.GetNowUnixTime();
                    callBack?.Invoke();
                }
            });
        }

        /// <summary>
        /// Creates a dragon hole team for formation gid on the given floor, with the floor sent as
        /// a decimal string. An array reply is parsed as a dragonHole team and registered. Then
        /// local side effects run in order: ticket removal, formation state, challenge count, and
        /// finally the callback with the new TeamUID.
        /// </summary>
        public void CreateTeamInDragonHole(string gid, int _floor, CallBack<string> callBack)
        {
            string api = "/game/cave_port/create";
            ErlKVMessage package = new ErlKVMessage(api);
            package.AddValue("gid", new ErlString(gid));
            package.AddValue("floor", new ErlString(_floor.ToString()));
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlArray val = msg.GetValue("msg") as ErlArray;
                if (val != null)
                {
                    TeamInfo teamInfo = TeamInfo.GetTeamInfoByErlArray(TeamTypeEnum.dragonHole,val, false);
                    TeamMangement.Instance.AddMyTeam(teamInfo);
                    //创建组队成功减少背包内龙洞入场券(法典)
                    if (MagicDragonHoleModel.Inst.isAutoUseItem)
                    {
                        // Exactly one item with id magicPotSid is removed, and only when
                        // isAutoUseItem is set. Otherwise the bag is left as it is.
                        BagManager.Inst.RemoveItemData(MagicDragonHoleModel.Inst.magicPotSid, 1);
                    }
                    // gid is parsed with int.Parse to index FormationDic. A non-numeric gid throws
                    // FormatException, and an unknown formation id throws KeyNotFoundException,
                    // inside the reply handler.
                    FormationData teamFormationData = FormationManager.Instance.FormationDic[int.Parse(gid)];
                    teamFormationData.UpdateState(FormationState.JiJieDengDai);
                    //创建组队成功增加工作台次数
                    MagicDragonHoleModel.Inst.usedChallengeNum  += 1;
                    callBack?.Invoke(teamInfo.TeamUID);
                }
            });
        }

        /// 加入龙洞组队
        public void JoinMagicTeam(string teamId, string gid, CallBack<string> callBack)
        {
            // A successful join is a plain "ok", unlike create, which returns a team array. So all
            // team data used below is read from what TeamMangement already holds.
            string api = "/game/cave_port/join";
            ErlKVMessage package = new ErlKVMessage(api);
            package.AddValue("team_id", new ErlString(teamId));
            package.AddValue("gid", new ErlString(gid));
            Access(package, delegate (Connect connect, object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    // As in JoinTeam, a failed join dispatches Team_Refresh and skips the
                    // callback.
                    TeamMangement.Instance.TeamEvent.DispatchEvent(TeamEventEnum.Team_Refresh);
                    return;
                }
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlType val = msg.GetValue("msg");
                if (val != null && val.GetValueString()== "ok")
                {
                    //参加队伍减少背包内龙洞入场券(法典)
                    if (MagicDragonHoleModel.Inst.isAutoUseItem)
                    {
                        BagManager.Inst.RemoveItemData(MagicDragonHoleModel.Inst.magicPotSid, 1);
                    }
                    //参加组队成功增加工作台次数
                    MagicDragonHoleModel.Inst.usedChallengeNum += 1;
                    FormationData teamFormationData = FormationManager.Instance.FormationDic[int.Parse(gid)];
                    // The fullness check uses locally held counts for teamId, because the reply
                    // carries no team data. This lookup is dereferenced directly, so the team must
                    // already be known to TeamMangement.
                    TeamInfo teamInfo = TeamMangement.Instance.GetTeamByTeamUID(teamId);
                    // A team that is full and set to auto-start puts the formation back to Idle
                    // and returns without the callback. For example, MaxPlayerNum 3,
                    // CurrentTeammateNum 3 and IsAutoStart true gives Idle. Any other combination
                    // sets JiJieDengDai and passes the teamId argument to the callback.
                    if (teamInfo.MaxPlayerNum == teamInfo.CurrentTeammateNum && teamInfo.IsAutoStart)
                    {
                        teamFormationData.UpdateState(FormationState.Idle);
                        return;
                    }
                    else
                    {
                        teamFormationData.UpdateState(FormationState.JiJieDengDai);
                    }
                    callBack?.Invoke(teamId);
                }
            });
        }

        //--------------------------------------------------push-------------------------------------------------//

         
        private void MagicDragonHoleTeamInfo()
        {
            // Subscribes to the cave_team_info push, whose "msg" array is parsed as a dragonHole
            // team with the same arguments the request methods use.
            GlobalNet.addEvent("cave_team_info", delegate (ErlKVMessage msg){
                ErlArray val = msg.GetValue("msg") as ErlArray;
                if (val != null)
                {
                    TeamInfo teamInfo = TeamInfo.GetTeamInfoByErlArray(TeamTypeEnum.dragonHole, val, false);
                }
            }, false);
            
        }
        private void AddTeamJoin()
        {
            // A concentrate_team_info push goes through the same AddMyTeam call as the create and
            // join replies. So pushed updates and request replies feed one store.
            GlobalNet.addEvent("concentrate_team_info", delegate (ErlKVMessage msg) {
                ErlArray val = msg.GetValue("msg") as ErlArray;
                if (val != null)
                {
                    TeamInfo teamInfo = TeamInfo.GetTeamInfoByErlArray(val);
                    TeamMangement.Instance.AddMyTeam(teamInfo);
                }
            }, false);
        }

        private void AddTeamKick()
        {
            // The push is expected as [teamId, roleId]. The special roleId "dismiss" removes the
            // whole team with Leave_04 and true; any other value removes only that member. For
            // example, ["T1","dismiss"] drops T1, while ["T1","R9"] removes R9 from T1.
            GlobalNet.addEvent("concentrate_team_kick", delegate (ErlKVMessage msg) {
                ErlArray val = msg.GetValue("msg") as ErlArray;
                if (val != null)
                {
                    string teamID = val.Value[0].GetValueString();
                    string roleId = val.Value[1].GetValueString();
                    if (roleId == "dismiss")
                    {
                        TeamInfo teamInfo = TeamMangement.Instance.GetTeamByTeamUID(teamID);
                        TeamMangement.Instance.RemoveTeam(teamID, LeaveType.Leave_04,true);
                    }
                    else
                    {
                        TeamMangement.Instance.RemoveTeamMate(teamID, roleId);
                    }
                }
            }, false);
        }
        private void AddTeamAutoMarch()
        {
            // Parses [teamId, flag] exactly as the TeamSetAutoMarch reply does. Only "1" means
            // auto, so other players' changes land in the same SetTeamAuto state.
            GlobalNet.addEvent("concentrate_team_auto", delegate (ErlKVMessage msg) {
                ErlArray val = msg.GetValue("msg") as ErlArray;
                if (val != null)
                {
                    string teamID = val.Value[0].GetValueString();
                    bool auto = val.Value[1].GetValueString() == "1";
                    TeamMangement.Instance.SetTeamAuto(teamID, auto);
                }
            }, false);
        }
        private void AddTeamLvLimit()
        {
            // Parses [teamId, level] with Str2Int, as the TeamSetLvLimit reply does, and writes
            // through the same SetTeanLvLimit call.
            GlobalNet.addEvent("concentrate_team_level", delegate (ErlKVMessage msg) {
                ErlArray val = msg.GetValue("msg") as ErlArray;
                if (val != null)
                {
                    string teamID = val.Value[0].GetValueString();
                    int lv = StringUtils.Str2Int(val.Value[1].GetValueString());
                    TeamMangement.Instance.SetTeanLvLimit(teamID, lv);
                }
            }, false);
        }
        private void AddTeamStateChange()
        {
            // The second element is converted with Str2Int and cast straight to TeamState. C#
            // allows that cast for any int, so a number with no named TeamState member is still
            // stored.
            GlobalNet.addEvent("concentrate_team_state", delegate (ErlKVMessage msg) {
                ErlArray val = msg.GetValue("msg") as ErlArray;
                if (val != null)
                {
                    string teamID = val.Value[0].GetValueString();
                    TeamState state = (TeamState)StringUtils.Str2Int(val.Value[1].GetValueString());
                    TeamMangement.Instance.SetTeamInfoState(teamID, state);
                }
            }, false);
        }

        /// <summary>
        /// The only caller of the private push subscriptions. Until it runs, the concentrate and
        /// cave push messages listed above are not handled by this class.
        /// </summary>
        public void RegisterPush()
        {
            AddTeamJoin();
            AddTeamKick();
            AddTeamAutoMarch();
            AddTeamLvLimit();
            AddTeamStateChange();
            MagicDragonHoleTeamInfo();
        }
    }
}
