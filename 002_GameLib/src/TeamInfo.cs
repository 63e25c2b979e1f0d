/*
 * Models a team aimed at one map tile, built either locally from the target tile or from a server
 * ErlArray record, and answers what the UI needs: who leads, how fast the team moves, how long
 * marching and gathering take, and whether the local player may create, join, take part in or lock
 * it. Static factories read the team type from the record or the tile and return TeamInfo or a
 * subclass. MoJingTeamInfo adds a monster-kill prerequisite. SiegeTeamInfo adds a union check and
 * a flag parsed from an optional trailing record element. Several getters fill cached fields on
 * first read, so a field left at its sentinel default is later filled from the teammates or the
 * team sample.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore;
using UnityEngine;
using HonorCore.Misc;

namespace GameLib
{
    /// <summary>
    /// Holds the parsed team state; subclasses override the condition checks, CreatTeam and
    /// ParseSpecial to add type-specific rules.
    /// </summary>
    public class TeamInfo
    {
        #region Fileds

        /// <summary>
        /// Target tile of the team; its team-sample sid selects the TeamSample config, and its u/v
        /// are sent when a team is created.
        /// </summary>
        protected MapTileData m_TargetData;
        protected TeamSample m_TeamSample;
        /// <summary>
        /// Teammates keyed by their TeamateData.Uid; stays null for teams built from a tile or from
        /// an empty member list, which is why most readers test for null first.
        /// </summary>
        protected Dictionary<string, TeammateInfo> m_TeammateInfo;
        /// <summary>
        /// Minimum player level to join; set from the sample's PlayerMinLv for local teams, or
        /// taken from the server record.
        /// </summary>
        protected int m_PlayerLvLimit;
        protected int m_TeamType;
        /// <summary>
        /// Zero means "not yet computed"; the Speed getter fills it on first read, so a server-sent
        /// speed of 0 is also recomputed locally.
        /// </summary>
        protected double m_Speed;
        /// <summary>
        /// Captain position packed into one int with MapUtils.UVToInt; GetCaptainUV unpacks it.
        /// </summary>
        protected int m_CaptainUV;
        protected bool m_IsAutoStart = true;
        protected TeamState m_State = TeamState.ChuangJianZhong;
        /// <summary>
        /// Empty string is the "unknown" sentinel; CaptainUID searches the teammates for the
        /// captain flag while it stays empty.
        /// </summary>
        protected string m_CaptainUID = "";
        protected string m_TeamUID = "";
        /// <summary>
        /// Empty until the local player's teammate entry is found; filled during parsing or lazily
        /// by MyGID.
        /// </summary>
        protected string m_MyGID = "";
        /// <summary>
        /// "0" is the "no union known" sentinel; UnionUID replaces it with the captain's union once
        /// the captain's data has one.
        /// </summary>
        protected string m_UnionUID = "0";

        #endregion

        #region Propertys

        public string UnionUID
        {
            get
            {
                // Looks up the captain on every read, but only overwrites the cached value while
                // it is still "0", so the first union seen is kept.
                TeammateInfo captainInfo = GetMateInfoByUID(CaptainUID);
                if (m_UnionUID == "0" && captainInfo != null && captainInfo.TeamateData.HasUnion())
                {
                    m_UnionUID = captainInfo.TeamateData.UnionUid;
                }
                return m_UnionUID;
            }
        }


        public Vector2 GetCaptainUV
        {
            get
            {
                // While the team is in TeamState.ChuangJianZhong the captain's position is taken
                // to be the player's own city; in any other state the stored packed position is
                // decoded.
                if (State == TeamState.ChuangJianZhong)
                {
                    return MapModel.Instance.myCityMapPos;
                }
                else
                {
                    return MapUtils.IntToUV(m_CaptainUV);
                }
            }
        }

        public int GetCaptainUVUId
        {
            get
            {
                return m_CaptainUV;
            }
        }

        public MapTileData Target
        {
            get
            {
                return m_TargetData;
            }
            set
            {
                m_TargetData = value;
            }
        }

        public double Speed
        {
            get
            {
                // Computed once: the global base formation speed is put through the player's
                // attribute bonuses. Team type 4 uses the PvP move-speed bonus, every other type
                // the PvE one, and both add ArmyAttr_Speed.
                if (m_Speed == 0)
                {
                    List<AddAttrType> speedAttr = new List<AddAttrType>();
                    int formationBaseSpeed = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.FormationBaseSpeed));

                    if (m_TeamType == 4)
                    {
                        speedAttr.Add(AddAttrType.ArmyAttr_Speed);
                        speedAttr.Add(AddAttrType.SociatyArmy_Pvp_MoveSpeed);
                    }
                    else
                    {
                        speedAttr.Add(AddAttrType.ArmyAttr_Speed);
                        speedAttr.Add(AddAttrType.SociatyArmy_Pve_MoveSpeed);
                    }
                    m_Speed = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(formationBaseSpeed, speedAttr);
                }
                return m_Speed;
            }
        }

        public int Type
        {
            get
            {
                return m_TeamType;
            }
        }


        public string MyGID
        {
            get
            {
                // Fills the cache only when the local player is a member; for a non-member it
                // stays empty and the dictionary is searched again on each read. It assumes
                // m_TeammateInfo is not null.
                if (m_MyGID == "" && m_TeammateInfo.ContainsKey(PlayerModel.Inst.Uid))
                {
                    TeammateInfo teammateInfo = m_TeammateInfo[PlayerModel.Inst.Uid];
                    m_MyGID = teammateInfo.GID;
                }

                return m_MyGID;
            }
        }

        public string TeamUID
        {
            get
            {
                return m_TeamUID;
            }
        }

        public int PlayerMainLv
        {
            get
            {
                // Returns the sample's minimum level, not m_PlayerLvLimit, which can come from the
                // server instead.
                return this.TeamSampleConfig.PlayerMinLv;
            }
        }

        public long Power
        {
            get
            {
                // Sums every teammate's FightValue; a team with no teammate map has power 0.
                long power = 0;
                if (m_TeammateInfo != null)
                {
                    foreach (var teamMateInfo in m_TeammateInfo.Values)
                    {
                        power += teamMateInfo.TeamateData.FightValue;
                    }
                }
                return power;
            }
        }

        public bool CanStartWar
        {
            get
            {
                // Counts teammates in TeammateState.YiJiJie and returns true as soon as the count
                // reaches the sample's TeammateMinNum. For example, with a minimum of 3 and states
                // YiJiJie, other, YiJiJie, YiJiJie it returns true on the fourth teammate. Outside
                // TeamState.ChuangJianZhong, or with no teammates, it is false.
                if (m_State == TeamState.ChuangJianZhong)
                {
                    int jiJieCount = 0;

                    if (m_TeammateInfo != null)
                    {
                        foreach (var teammateInfo in m_TeammateInfo.Values)
                        {
                            if (teammateInfo.State == TeammateState.YiJiJie)
                            {
                                ++jiJieCount;
                            }

                            if (jiJieCount >= this.TeamSampleConfig.TeammateMinNum)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }

        public string CaptainUID
        {
            get
            {
                // Only searched while the cache is empty; the constructor from a record fills it
                // directly from the server's captain field. The loop assumes m_TeammateInfo is not
                // null.
                if (m_CaptainUID == "")
                {
                    foreach (var teamMateInfo in m_TeammateInfo.Values)
                    {
                        if (teamMateInfo.IsCaptain)
                        {
                            m_CaptainUID = teamMateInfo.TeamateData.Uid;
                            break;
                        }
                    }
                }
                return m_CaptainUID;
            }
        }

        public bool IsCaptain
        {
            get
            {
                // A team with no teammate data yet counts the local player as captain, which is
                // the case for a team just built from a tile before creation.
                return m_TeammateInfo == null || m_TeammateInfo.Values.Count == 0 || PlayerModel.Inst.Uid == CaptainUID;
            }
        }

        public List<TeammateInfo> AllTeammate
        {
            get
            {
                // Returns a new list each call, so callers may sort or edit it without touching
                // the dictionary; it assumes the map exists.
                return m_TeammateInfo.Values.ToList();
            }
        }

        public virtual int MarchTime
        {
            get
            {
                // Travel time from the captain's position to the target tile at this team's speed,
                // checked against the sample's MarchTime limit when creating.
                return MapModel.Instance.GetMoveToPiontCostTime((float)Speed, GetCaptainUV, new Vector2(Target.u, Target.v));
            }
        }

        public int GatherTime
        {
            get
            {
                // Travel time from the player's city to the captain's position, compared with the
                // sample's JiJieTime when joining.
                return MapModel.Instance.GetMoveToPiontCostTime((float)Speed, MapModel.Instance.myCityMapPos, GetCaptainUV);
            }
        }

        public bool IsAutoStart
        {
            get
            {
                return m_IsAutoStart;
            }
            set
            {
                m_IsAutoStart = value;
            }
        }

        public TeamState State
        {
            get
            {
                return m_State;
            }
            set
            {
                m_State = value;
            }
        }

        public int PlayerLvLimit
        {
            get
            {
                return m_PlayerLvLimit;
            }
            set
            {
                m_PlayerLvLimit = value;
            }
        }

        public virtual TeamSample TeamSampleConfig
        {
            get
            {
                // Loads the sample on first use from the target tile, so Target must be set before
                // this getter is read.
                if (m_TeamSample == null)
                {
                    m_TeamSample = TeamSample.GetTeamSample(Target.GetTeamSampleConfigSid());
                    if (m_PlayerLvLimit == 0)
                    {
                        // 大本队伍属性特殊处理
                        m_PlayerLvLimit = m_TeamSample.PlayerMinLv;
                    }
                }

                return m_TeamSample;
            }

        }

        public int MaxPlayerNum
        {
            get
            {
                return this.TeamSampleConfig.TeammateMaxNum;
            }
        }

        public int MinPlayerNum
        {
            get
            {
                return this.TeamSampleConfig.TeammateMinNum;
            }
        }

        public bool IsMaxPlayer
        {
            get
            {
                // True only when a teammate map exists and holds at least MaxPlayerNum entries.
                if (m_TeammateInfo == null || m_TeammateInfo.Count < MaxPlayerNum)
                {
                    return false;
                }
                return true;
            }
        }

        public bool IsFullArrive
        {
            get
            {
                // Requires a full team and every teammate reporting IsWait; a single teammate not
                // waiting makes it false.
                if (!IsMaxPlayer)
                {
                    return false;
                }

                bool isArrived = true;
                foreach (TeammateInfo teammate in m_TeammateInfo.Values)
                {
                    if (!teammate.IsWait)
                    {
                        isArrived = false;
                        break;
                    }

                }
                return isArrived;
            }
        }

        public int CurrentTeammateNum
        {
            get
            {
                if (m_TeammateInfo == null)
                {
                    return 0;
                }
                return m_TeammateInfo.Values.Count;
            }
        }

        public bool IsMyTeam
        {
            get
            {
                return m_TeammateInfo != null && m_TeammateInfo.ContainsKey(PlayerModel.Inst.Uid);
            }
        }

        public virtual string TeamName
        {
            get
            {
                // Requires the captain's uid to be a key in the teammate map; the dictionary
                // indexer throws KeyNotFoundException otherwise.
                return Lang.get("Team_01", m_TeammateInfo[CaptainUID].TeamateData.Name);
            }
        }

        public TeamSample Sample
        {
            get
            {
                // Unlike TeamSampleConfig this does not load the sample, so it can be null for a
                // team built with the parameterless constructor.
                return m_TeamSample;
            }
        }

        #endregion

        public TeamInfo(MapTileData data)
        {
            // Local team aimed at a tile: the sample is loaded straight away, and the captain
            // position starts as the player's city, matching GetCaptainUV's rule for
            // TeamState.ChuangJianZhong.
            m_TargetData = data;
            m_TeamSample = TeamSample.GetTeamSample(data.GetTeamSampleConfigSid());
            m_PlayerLvLimit = m_TeamSample.PlayerMinLv;
            m_CaptainUV = MapUtils.UVToInt(MapModel.Instance.myCityMapPos);
        }

        /// <summary>
        /// Left empty for callers that fill the object themselves, as the dragon-hole factories do.
        /// </summary>
        public TeamInfo()
        {

        }

        //解析服务器队伍数据
        public TeamInfo(ErlArray erlArr)
        {
            // A null or empty record leaves every field at its default. The fields below are read
            // in a fixed order, so the element index is the protocol: 0 uid, 1 type, 2 state, 3
            // captain, 4 auto flag, 5 level, 6 speed, 7 captain position, 8 target tile, 9
            // teammates, and an optional 10.
            if (erlArr == null || erlArr.Value.Length < 1) return;

            int newindex = 0;

            //UID
            m_TeamUID = erlArr.Value[newindex++].GetValueString();
            //队伍类型
            m_TeamType = StringUtils.Str2Int(erlArr.Value[newindex++].GetValueString());
            //队伍状态
            m_State = (TeamState)StringUtils.Str2Int(erlArr.Value[newindex++].GetValueString());
            //队长UID
            m_CaptainUID = erlArr.Value[newindex++].GetValueString();
            //是否自动锁定
            m_IsAutoStart = (erlArr.Value[newindex++].GetValueString() == "1");
            //推荐等级
            m_PlayerLvLimit = StringUtils.Str2Int(erlArr.Value[newindex++].GetValueString());
            //速度
            m_Speed = StringUtils.Str2Float(erlArr.Value[newindex++].GetValueString());
            //目标数据
            //path \ [5, 123, 420, 31, 0, [20, 0, 1, 8, 20451, 0, 20452, <<>>]]
            m_CaptainUV = StringUtils.Str2Int(erlArr.Value[newindex++].GetValueString());
            // Element 8 is also read directly by GetTeamInfoByErlArray to choose the subclass
            // before this constructor runs.
            m_TargetData = MapTileData.CreateData(erlArr.Value[newindex++] as ErlArray);
            m_TeamSample = TeamSample.GetTeamSample(m_TargetData.GetTeamSampleConfigSid());

            //解析队员数据  m_TeammateInfo
            ErlArray teammateArr = erlArr.Value[newindex++] as ErlArray;
            // An empty or missing teammate list leaves m_TeammateInfo null rather than an empty
            // dictionary.
            if (teammateArr != null && teammateArr.Value.Length != 0)
            {
                m_TeammateInfo = new Dictionary<string, TeammateInfo>();

                // Teammates are read back to front. Each one is told the captain's uid, and a
                // repeated uid makes Dictionary.Add throw ArgumentException. The local player's
                // GID is cached as it is found.
                for (int i = teammateArr.Value.Length - 1; i >= 0; --i)
                {
                    TeammateInfo mateInfo = new TeammateInfo(teammateArr.Value[i] as ErlArray, m_CaptainUID);
                    m_TeammateInfo.Add(mateInfo.TeamateData.Uid, mateInfo);
                    if (mateInfo.TeamateData.Uid == PlayerModel.Inst.Uid)
                    {
                        m_MyGID = mateInfo.GID;
                    }
                }
            }


            // Only a record longer than the ten fixed elements carries subclass data; the base
            // ParseSpecial ignores it.
            if (erlArr.Value.Length > newindex)
            {
                ParseSpecial(erlArr.Value[newindex++]);
            }

        }

        /// <summary>
        /// Builds one team per record element and registers each team the local player belongs to
        /// with TeamMangement. The list is sorted with TeamInfoSort only when the input is
        /// non-empty; null or empty input gives an empty list.
        /// </summary>
        public static List<TeamInfo> GetTeamInfoListByErlArray(ErlArray erl)
        {
            List<TeamInfo> result = new List<TeamInfo>();
            TeamInfo teamInfo = null;
            if (erl != null && erl.Value.Length != 0)
            {
                for (int i = 0; i < erl.Value.Length; i++)
                {
                    teamInfo = GetTeamInfoByErlArray(erl.Value[i] as ErlArray);
                    result.Add(teamInfo);
                    //判断是否是自己的队伍缓存
                    if (teamInfo.IsMyTeam)
                    {
                        TeamMangement.Instance.AddMyTeam(teamInfo);
                    }
                }
                //队伍排序
                result.Sort(new TeamInfoSort());
            }
            return result;
        }

        public static TeamInfo GetTeamInfoByErlArray(ErlArray erlArr)
        {
            // Parses the target tile from element 8 only to read its configured team type. mojing
            // and Siege get their subclasses, while any other type, dragonHole included, becomes a
            // plain TeamInfo.
            MapTileData mapTileData = MapTileData.CreateData(erlArr.Value[8] as ErlArray);
            switch ((TeamTypeEnum)mapTileData.TeamConfig.TeamType)
            {
                case TeamTypeEnum.mojing:
                    return new MoJingTeamInfo(erlArr);
                case TeamTypeEnum.Siege:
                    return new SiegeTeamInfo(erlArr);
                default:
                    return new TeamInfo(erlArr);
            }
        }
        /// <summary>
        /// 添加一个孤儿函数，只解出队伍类型，返回子类队伍对象
        /// </summary>
        /// <param name="erlArr"></param>
        /// <returns></returns>
        public static TeamInfo GetTeamInfoByErlArrayTeamType(ErlArray erlArr)
        {
            // Reads the type from record element 1 instead of the tile config, and is the only
            // record factory that returns DragonHoleTeamInfo.
            TeamTypeEnum _type = (TeamTypeEnum)StringUtils.ToInt(erlArr.Value[1].GetValueString());
            switch (_type)
            {
                case TeamTypeEnum.mojing:
                    {
                        return new MoJingTeamInfo(erlArr);
                    }
                case TeamTypeEnum.Siege:
                    {
                        return new SiegeTeamInfo(erlArr);
                    }
                case TeamTypeEnum.dragonHole:
                    {
                        return new DragonHoleTeamInfo(erlArr);
                    }
                default:
                    return new TeamInfo(erlArr);
            }
        }

        public static TeamInfo GetTeamInfoByErlArray(TeamTypeEnum _type, ErlArray erlArr, bool isSimpleErl = true)
        {
            // Only dragonHole is built here; isSimpleErl chooses which of its two parsers reads
            // the record, and every other type returns null.
            if (_type == TeamTypeEnum.dragonHole)
            {
                DragonHoleTeamInfo targetInfo = new DragonHoleTeamInfo();
                if (isSimpleErl)
                {
                    targetInfo.SimpleErlArray(erlArr);
                }
                else
                {
                    targetInfo.ComplexErlArray(erlArr);
                }
                return targetInfo;
            }
            return null;
        }

        /// <summary>
        /// Copies into a List&lt;TeamInfo&gt; element by element, since List&lt;T&gt; is not
        /// covariant and cannot be passed where a List&lt;TeamInfo&gt; is expected.
        /// </summary>
        public static List<TeamInfo> DevanningListToTeamInfo<T>(List<T> targetList) where T : TeamInfo
        {
            List<TeamInfo> TeamInfoTargetList = new List<TeamInfo>();
            for (int i = 0; i < targetList.Count; i++)
            {
                T _target = targetList[i];
                TeamInfoTargetList.Add(_target);
            }
            return TeamInfoTargetList;
        }

        public static TeamInfo GetTeamInfoByMapTileData(MapTileData data, params object[] parameter)
        {
            // For Siege, parameter[0], if given, must be a boxed bool and defaults to true when
            // absent. For dragonHole, parameter[0] must be a boxed int floor; a missing element or
            // another type throws.
            TeamTypeEnum _type = (TeamTypeEnum)data.TeamConfig.TeamType;
            switch (_type)
            {
                case TeamTypeEnum.mojing:
                    return new MoJingTeamInfo(data);
                case TeamTypeEnum.Siege:
                    bool _isWaiCheng = true;
                    if (parameter != null && parameter.Length != 0)
                    {
                        _isWaiCheng = (bool)parameter[0];
                    }
                    return new SiegeTeamInfo(data, _isWaiCheng);

                case TeamTypeEnum.dragonHole:
                    int _level = (int)parameter[0];
                    DragonHoleTeamInfo targetInfo = new DragonHoleTeamInfo(data);
                    targetInfo.floor = _level;
                    return targetInfo;
                default:
                    return new TeamInfo(data);
            }
        }

        public static TeamInfo GetTeamInfoByTeamTypeEnum(TeamTypeEnum _type, params object[] args)
        {
            // Only dragonHole yields an instance, with args[0] as a boxed int floor; any other
            // type returns null.
            switch (_type)
            {
                case TeamTypeEnum.dragonHole:
                    int floor = (int)args[0];
                    DragonHoleTeamInfo targetInfo = new DragonHoleTeamInfo();
                    targetInfo.floor = floor;
                    return targetInfo;
            }
            return null;
        }


        //处理子类独有属性
        protected virtual void ParseSpecial(ErlType erl)
        {
        }

        /// <summary>
        ///  是否满足创建队伍条件
        /// </summary>
        /// <returns></returns>
        public virtual bool IsMeetCreatCondition(bool isTips)
        {
            // Subclasses override the public method and call the base, so the shared checks stay
            // in the private Action method.
            return IsMeetCreatConditionAction(isTips);

        }

        bool IsMeetCreatConditionAction(bool isTips)
        {
            string waringMsg = "";
            bool canCreat = true;

            // The function switch is checked first and returns at once, without setting a local
            // message.
            if (!FunctionModel.Instance.IsOpen(FUNCTION_ID.Team_Switch, true))
            {
                //检查功能是否开启提示
                return false;
            }

            // Only the first failing check in this chain sets the result and message. The sample's
            // own join check gets isTips itself, so it leaves the local message empty.
            if (!WarHallModel.Inst.IsOpenAssembly)
            {
                //检查功能是否开启
                canCreat = false;
                waringMsg = Lang.get("Team_70");
            }
            else if (!TeamSampleConfig.IsMeetJoinCondition(isTips))
            {
                canCreat = false;
            }
            else if (TeamSampleConfig.MarchTime < this.MarchTime)
            {
                canCreat = false;
                waringMsg = Lang.get("Team_54", TimeUtils.GetTimeChineseDesc(this.TeamSampleConfig.MarchTime));
            }

            // The float tip appears only when a message was set and the caller asked for tips.
            if (waringMsg != "" && isTips)
            {
                PopViewManager.Instance.ShowFloatView(waringMsg, 0.5f);
            }

            return canCreat;
        }

        public virtual bool IsMeetJoinCondition(bool isTips)
        {
            return IsMeetJoinConditionAction(isTips);
        }


        bool IsMeetJoinConditionAction(bool isTips)
        {
            string waringMsg = "";
            bool canJoin = true;

            if (!FunctionModel.Instance.IsOpen(FUNCTION_ID.Team_Switch, true))
            {
                return false;
            }

            // Checks run in a fixed priority: assembly open, team still in
            // TeamState.ChuangJianZhong, not already a member, sample join rules, player level,
            // free slot, and gather time. The first failure decides the message.
            if (!WarHallModel.Inst.IsOpenAssembly)
            {
                canJoin = false;
                waringMsg = Lang.get("Team_70");
            }
            else if (State != TeamState.ChuangJianZhong)
            {
                canJoin = false;
                waringMsg = Lang.get("Team_31");
            }
            else if (IsMyTeam)
            {
                canJoin = false;
                waringMsg = Lang.get("Team_32");
            }
            else if (!TeamSampleConfig.IsMeetJoinCondition(isTips))
            {
                canJoin = false;
            }
            else if (PlayerModel.Inst.Lv < PlayerLvLimit)
            {
                canJoin = false;
                waringMsg = Lang.get("Team_33");
            }
            else if (CurrentTeammateNum >= MaxPlayerNum)
            {
                canJoin = false;
                waringMsg = Lang.get("Team_34");
            }
            else if (TeamSampleConfig.JiJieTime < this.GatherTime)
            {
                canJoin = false;
                waringMsg = Lang.get("Team_53", TimeUtils.GetTimeChineseDesc(this.TeamSampleConfig.JiJieTime));
            }

            if (waringMsg != "" && isTips)
            {
                PopViewManager.Instance.ShowFloatView(waringMsg, 0.5f);
            }

            return canJoin;
        }

        /// <summary>
        /// 是否满足参战条件
        /// </summary>
        /// <returns></returns>
        public virtual bool IsMeetParticipateCondition(bool isTips)
        {
            return IsMeetParticipateConditionAction(isTips);
        }


        bool IsMeetParticipateConditionAction(bool isTips)
        {
            string waringMsg = "";
            bool canJoin = true;
            if (!FunctionModel.Instance.IsOpen(FUNCTION_ID.Team_Switch, true))
            {
                //检查功能是否开启提示
                return false;
            }

            // Only the assembly switch and the sample's level check apply; the team's own state
            // and membership are not consulted.
            if (!WarHallModel.Inst.IsOpenAssembly)
            {
                //检查功能是否开启
                canJoin = false;
                waringMsg = Lang.get("Team_70");
            }
            else if (!TeamSampleConfig.LvIsEnough)
            {
                canJoin = false;
                waringMsg = Lang.get("Team_52", TeamSampleConfig.PlayerMinLv);
            }

            if (isTips && waringMsg != "")
            {
                PopViewManager.Instance.ShowFloatView(waringMsg, 0.5f);
            }

            return canJoin;
        }

        public virtual long GetTargetPower()
        {
            return GetTargetPowerAction();
        }

        public long GetTargetPowerAction()
        {
            // Monster and boss targets report the config's recommended soldier count. They must be
            // MapTileMonsterData for the cast to succeed, and every other target type reports 0.
            MapInfoType targetType = this.Target.Type;
            if (targetType == MapInfoType.monster || targetType == MapInfoType.monsterBoss)
            {
                return (this.Target as MapTileMonsterData).Config.RecommendSoliderNum;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 是否满足锁定队伍条件
        /// </summary>
        /// <returns></returns>
        public virtual bool IsCanLockTeam(bool isTips)
        {
            return IsCanLockTeamAction(isTips);
        }


        bool IsCanLockTeamAction(bool isTips)
        {
            string msg = "";
            // The tip is shown whenever the check fails; isTips is not consulted here. For
            // example, 2 teammates against a minimum of 3 fails with Team_66 showing 3.
            if (CurrentTeammateNum < MinPlayerNum)
            {
                msg = Lang.get("Team_66", MinPlayerNum);
            }

            if (msg != "")
            {
                PopViewManager.Instance.ShowFloatView(msg, 0.5f);
                return false;
            }
            else
            {
                return true;
            }
        }

        public TeammateInfo GetMateInfoByUID(string uid)
        {
            // Returns null instead of throwing when there is no teammate map or no such uid.
            if (m_TeammateInfo != null && m_TeammateInfo.ContainsKey(uid))
            {
                return m_TeammateInfo[uid];
            }
            return null;
        }

        public void RemoveTeamMate(string roleUID)
        {
            // Missing maps and unknown uids are ignored, so removing twice does nothing;
            // RemoveTeammateInfo behaves the same way.
            if (m_TeammateInfo == null)
            {
                return;
            }

            if (m_TeammateInfo.ContainsKey(roleUID))
            {
                m_TeammateInfo.Remove(roleUID);
            }
        }

        /// <summary>
        /// 是否队伍成员都已经集结
        /// </summary>
        public bool IsAllYiJiJie
        {
            get
            {
                // An empty map counts as all gathered; a null map makes the loop throw.
                foreach (TeammateInfo teammate in m_TeammateInfo.Values)
                {
                    if (!teammate.IsWait)
                    {
                        return false;
                    }
                }

                return true;
            }


        }

        /// <summary>
        /// 向通信部队发起创建队伍的请求
        /// </summary>
        /// <param name="data">该队伍行军使用的部队数据</param>
        public virtual void CreatTeam(FormationData data, CallBack<string> call)
        {
            // Creation is only sent while the team is in TeamState.ChuangJianZhong. The request
            // goes as a callback to the formation state check for PlayerMapFunc.JiJieGongJi, and
            // it sends the sample's team type, the target tile as a u/v string and the formation
            // id.
            if (State != TeamState.ChuangJianZhong)
            {
                return;
            }

            MapFuncMenuManage.Inst.ForamtionStateCheck(data, PlayerMapFunc.JiJieGongJi, () =>
            {
                GameNetBase.getNet<TeamNet>().CreateTeam(TeamSampleConfig.TeamType, MapUtils.UVToStr(m_TargetData.u, m_TargetData.v), data.id.ToString(), call);
            });
        }

        public void RemoveTeammateInfo(string _teammateInfo)
        {
            if (m_TeammateInfo == null || !m_TeammateInfo.ContainsKey(_teammateInfo)) return;
            m_TeammateInfo.Remove(_teammateInfo);
        }
    }


    /// <summary>
    /// Team against a monster; each condition check first requires the player to have beaten the
    /// level below the target's.
    /// </summary>
    public class MoJingTeamInfo : TeamInfo
    {
        public MoJingTeamInfo(MapTileData data)
            : base(data)
        {

        }

        public MoJingTeamInfo(ErlArray erlarr)
            : base(erlarr)
        {

        }

        public override bool IsMeetCreatCondition(bool isTips)
        {
            // The && short-circuits, so a failed kill check skips the base checks and their tips,
            // and only the kill tip is shown.
            return IsKilledMonsterLv(isTips) && base.IsMeetCreatCondition(isTips);
        }

        public override bool IsMeetJoinCondition(bool isTips)
        {
            return IsKilledMonsterLv(isTips) && base.IsMeetJoinCondition(isTips);
        }

        public override bool IsMeetParticipateCondition(bool isTips)
        {
            return IsKilledMonsterLv(isTips) && base.IsMeetParticipateCondition(isTips);
        }

        public bool IsKilledMonsterLv(bool isTips)
        {
            MapTileMonsterData monsterData = m_TargetData as MapTileMonsterData;

            // For example, a level 5 monster requires level 4 of the same monster type to be
            // killed; the tip receives 4, the monster name and 5.
            if (!MapModel.Instance.IsKilledMonsterLv(monsterData.MonsterType, monsterData.Config.Lv - 1))
            {
                if (isTips)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Map_MonsterKill_Tip", monsterData.Config.Lv - 1, monsterData.Config.name, monsterData.Config.Lv), 0.5f);
                }
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// 攻城队伍道具
    /// </summary>
    public class SiegeTeamInfo : TeamInfo
    {
        /// <summary>
        /// Set by the tile constructor or by ParseSpecial from the record's trailing element; the
        /// siege CreatTeam sends it to the server.
        /// </summary>
        public bool IsWaiCheng;

        public SiegeTeamInfo(MapTileData data, bool isWaiCheng)
            : base(data)
        {
            this.IsWaiCheng = isWaiCheng;
        }

        public SiegeTeamInfo(ErlArray erlarr)
            : base(erlarr)
        {

        }

        public override bool IsMeetCreatCondition(bool isTips)
        {
            return base.IsMeetCreatCondition(isTips);
        }

        public override bool IsMeetJoinCondition(bool isTips)
        {
            // The base checks run first and show their own tips; a failed union match adds no tip
            // of its own.
            return base.IsMeetJoinCondition(isTips) && IsMyUnion;
        }


        public bool IsMyUnion
        {
            get
            {
                // "0" means the player has no union, and then the team never matches. Otherwise
                // the player's union must equal the team's, which is read lazily from the captain.
                string unionUID = SociatySystemModel.Inst.GetMySociatyUid();
                return unionUID != "0" && unionUID == this.UnionUID;
            }
        }

        //处理子类独有属性
        protected override void ParseSpecial(ErlType erl)
        {
            ErlArray arr = erl as ErlArray;
            if (null != arr)
            {
                // Only the first element of the trailing array is read, and "1" counts as true; a
                // non-array element leaves the flag unchanged.
                IsWaiCheng = (arr.Value[0].GetValueString() == "1");
            }
        }


        public override long GetTargetPower()
        {

            return base.GetTargetPower();
        }



        /// <summary>
        /// 向通信部队发起创建队神攻城队伍的请求
        /// </summary>
        /// <param name="data">该队伍行军使用的部队数据</param>
        public override void CreatTeam(FormationData data, CallBack<string> call)
        {
            if (State != TeamState.ChuangJianZhong)
            {
                return;
            }

            MapFuncMenuManage.Inst.ForamtionStateCheck(data, PlayerMapFunc.JiJieGongJi, () =>
            {
                // Same flow as the base CreatTeam, but IsWaiCheng is sent with the request.
                GameNetBase.getNet<TeamNet>().CreateTeam(TeamSampleConfig.TeamType, MapUtils.UVToStr(m_TargetData.u, m_TargetData.v), data.id.ToString(), IsWaiCheng, call);
            });
        }

    }
}
