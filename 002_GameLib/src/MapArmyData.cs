/*
 * Holds the client-side state of one army on the world map and derives from it the army's
 * allegiance, map-state flags, travel times, gathered amounts and the action menu shown for it.
 * Some setters keep derived fields in step: setting ServerState rewrites State through
 * FormationManager, and setting BaseSpeed or UseSpeedItemCount recomputes RunSpeed. Many getters
 * read shared singletons such as PlayerModel, SociatySystemModel, TeamMangement, LineManager and
 * MapModel, so their answers follow the current player and guild. GetTileFuncList chooses menu
 * entries that UseArmyFunction then turns into windows and network calls. CalcNowCollectCount may
 * fetch resource info once before it computes gathered totals.
 */
using UnityEngine;
using System.Collections.Generic;
using HonorCore.Misc;
using HonorCore;
using System;
using HonorCore.Time;
using HonorCore.Config;
using HonorCore.Net;
using GameLib;
using HonorFore.Asset;

namespace GameLib
{
    /// <summary>
    /// Instances are matched by owner uid and armySid, plus startPos for guild armament armies, so
    /// a fresh copy from the server equals the copy already stored in a collection.
    /// </summary>
    public class MapArmyData
    {
        /// <summary>
        /// Raw backing value for ArmyAttribute; public, so it can also be written directly.
        /// </summary>
        public ArmyAtrr armyAttribute;

        /// <summary>
        /// Derived only from ServerState: Sociaty_Armament_March gives Sociaty_ChongChe and every
        /// other server state gives Role. Config, Equals and IsMineArmy all depend on it.
        /// </summary>
        public ArmyType armyType
        {
            get
            {
                if (FormationServerState.Sociaty_Armament_March == ServerState)
                {
                    return ArmyType.Sociaty_ChongChe;
                }
                return ArmyType.Role;
            }
        }

        /// <summary>
        /// 是否集结打怪的队伍
        /// </summary>
        public bool IsJieJi
        {
            get
            {
                // A TeamUID of "0" means no team, so the army counts only when it has a real team
                // uid and is in the rally-monster state.
                return !TeamUID.Equals("0") && State == FormationState.JiJieDaGuai;
            }
        }

        public ArmyAtrr ArmyAttribute
        {
            get
            {
                // Any value set explicitly other than None wins. None means "derive it", so it
                // can never be returned from here.
                if (armyAttribute != ArmyAtrr.None)
                {
                    return armyAttribute;
                }

                // Enemy is the fallback when none of the rules below match.
                ArmyAtrr result = ArmyAtrr.Ememy;
                // For guild armament armies the current guild's uid is compared with userUid, so
                // only the player's own guild gives a friendly result. Mine is never returned on
                // this branch.
                if (armyType == ArmyType.Sociaty_ChongChe)
                {
                    // 如果是自己的宗门援助，显示为友军
                    if (SociatySystemModel.Inst.HasSociaty() &&
                        SociatySystemModel.Inst.GetMySociatyUid() == this.userUid)
                    {
                        result = ArmyAtrr.Fri;
                    }

                }
                else
                {
                    // For role armies, ownership or membership in the player's own rally team is
                    // checked before the wider friend test.
                    if (IsMineArmy || IsMyTeam)
                    {
                        result = ArmyAtrr.Mine;
                    }
                    else if (IsFriendArmy)
                    {
                        result = ArmyAtrr.Fri;
                    }
                }
                return result;
            }
            set
            {
                armyAttribute = value;
            }
        }

        public string userUid
        {
            get;
            set;
        }
        /// <summary>
        /// Cached config, keyed by the integer value of armyType.
        /// </summary>
        private MapArmyConfig config;
        public MapArmyConfig Config
        {
            get
            {
                // armyType follows ServerState, so the cached config is reloaded whenever its id
                // no longer matches the current type.
                if (config == null ||
                    config.id != (int)armyType)
                {
                    config = ConfigManager.Instance.GetConfigFromDic<MapArmyConfig>((int)armyType);
                }
                return config;
            }
        }

        /// <summary>
        /// 玩家名字
        /// </summary>
        public string userName;
        /// <summary>
        /// 头像ICONid
        /// </summary>
        public int userIconid;
        /// <summary>
        /// 头像名称
        /// </summary>
        public string GetIcon{get{ return UserIconModel.Inst.GetIcon(userIconid); }}
        /// <summary>
        /// 探索奖励数量
        /// </summary>
        private int exploreAwardCount;
        /// <summary>
        /// 可获取的探索奖励
        /// </summary>
        public int ExploreAwardCount
        {
            get
            {
                // The stored reward is reported only while patrolling. In any other state the
                // getter returns 0, but the stored value is kept.
                if (this.State == FormationState.Patrol)
                    return exploreAwardCount;
                return 0;
            }
            set { exploreAwardCount = value; }
        }
        /// <summary>
        /// 当前队列类型
        /// </summary>
        private FormationState state;
        /// <summary>
        /// 当前队列类型
        /// </summary>
        public FormationState State
        {
            set
            {
                // Writes state directly. A later ServerState assignment overwrites it again.
                state = value;
            }
            get
            {
                return state;
            }
        }
        /// <summary>
        /// 队列在服务器状态
        /// </summary>
        private FormationServerState serverState;
        /// <summary>
        /// 队列在服务器状态
        /// </summary>
        public FormationServerState ServerState
        {
            get { return serverState; }
            set
            {
                // Set the backing field first, because the conversion reads ServerState. Because
                // State is overwritten here, code that wants its own State must assign it after
                // ServerState.
                serverState = value;
                state = FormationManager.Instance.ServerStateToFormationState(ServerState);
            }
        }
        /// <summary>
        /// 起点位置的类型
        /// </summary>
        public MapInfoType startPosType;

        /// <summary>
        /// 目标位置的类型
        /// </summary>
        public MapInfoType endPosype;

        /// <summary>
        /// 目标位置的编号sid或者uid
        /// </summary>
        public long endPosInfo;

        /// <summary>
        /// 携带量
        /// </summary>
        public int bear;

        /// <summary>
        /// 已采集量
        /// </summary>
        public int collectCount;

        private int fightingNum;

        public int FightingNum
        {
            get { return fightingNum; }
            set { this.fightingNum = value; }
        }

        public int tempNum;

        /// <summary>
        /// 巡逻经验
        /// </summary>
        private int patrolExpCount;

        /// <summary>
        /// 巡逻经验
        /// </summary>
        public int PatrolExpCount
        {
            get
            {
                // Like ExploreAwardCount, the experience is visible only in the Patrol state and
                // reads as 0 otherwise.
                if (this.State == FormationState.Patrol)
                    return patrolExpCount;
                return 0;
            }
            set { this.patrolExpCount = value; }
        }

        /// <summary>
        /// 采集的速率加成
        /// 获取采集速率的方法
        /// 速率 = 基础速率*（1+添加值

        /// </summary>
        public List<float> collectAdditionList = null;
        /// <summary>
        /// Takes the first entry and subtracts every later entry. For example, [0.5, 0.1, 0.2]
        /// gives 0.2. A null list gives 0, and an empty list throws on the [0] access.
        /// </summary>
        public float collectBaseAddition()
        {
            if (this.collectAdditionList == null) return 0;
            float result = this.collectAdditionList[0];
            for (int n = 1; n < collectAdditionList.Count; n++)
            {
                result -= this.collectAdditionList[n];
            }
            return result;

        }

        /// <summary>
        /// 出军队起点
        /// </summary>
        public Vector2 startPos;

        /// <summary>
        /// 出军队终点
        /// </summary>
        public Vector2 endPos;

        /// <summary>
        /// 出军队的终点用于追赶的
        /// </summary>
        public Vector2 originalEndPos;

        /// <summary>
        /// 根据道具加速的行军速度
        /// </summary>
        private float baseSpeed;

        /// <summary>
        /// 根据道具加速的行军速度
        /// </summary>
        public float BaseSpeed
        {
            // Assigned values are used unchanged; see RunSpeed for how both setters combine them.
            set
            {
                baseSpeed = value;
                // Each speed item doubles the speed. For example, base 10 with two items gives 10
                // * 2^2 = 40. The UseSpeedItemCount setter does the same, so the two may be set in
                // either order.
                RunSpeed = baseSpeed * Mathf.Pow(2, useSpeedItemCount);
            }
            get
            {
                return baseSpeed;
            }
        }

        /// <summary>
        /// 出发时间
        /// </summary>
        public int startTime;

        /// <summary>
        /// 到达时间
        /// </summary>
        public int endTime;

        /// <summary>
        /// 道具使用次数,用来算速度
        /// </summary>
        private int useSpeedItemCount;

        /// <summary>
        /// 道具使用次数,用来算速度
        /// </summary>
        public int UseSpeedItemCount
        {
            set
            {
                useSpeedItemCount = value;
                // Same formula as the BaseSpeed setter, so RunSpeed stays current when the count
                // changes, for example after a speed-up succeeds.
                RunSpeed = baseSpeed * Mathf.Pow(2, useSpeedItemCount);
            }
            get
            {
                return useSpeedItemCount;
            }
        }

        /// <summary>
        /// 加成后的速率
        /// </summary>
        public float RunSpeed;

        /// <summary>
        /// 是否已请求资源点信息
        /// </summary>
        private bool isSend;

        private int m_alreadyCollectedNum;
        private int m_currentCount;
        private float m_collectSpeed;
        private int m_startCollectingTime;
        private int m_duration;

        /// <summary>
        /// 战斗力
        /// </summary>
        public string fightValue = "0";

        /// <summary>
        /// Server id of the army; together with userUid it forms the identity used by Equals and
        /// GetHashCode.
        /// </summary>
        public int armySid { get; set; }

        /// <summary>
        /// 实现Equals和GetHashCode保证在查找集合时的正确性
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Requires the exact same runtime type, so a subclass instance never equals a base
            // instance.
            if (!(obj.GetType().Equals(this.GetType())))
            {
                return false;
            }

            MapArmyData army = null;
            army = (MapArmyData)obj;

            if (this.armyType != army.armyType)
            {
                return false;
            }

            // Guild armament armies must also share startPos. For example, two armament armies
            // with the same uid and sid but different start tiles are unequal, while two role
            // armies in that case are equal.
            if (this.armyType == ArmyType.Sociaty_ChongChe)
            {
                if (userUid == army.userUid)
                {
                    if (this.armySid.Equals(army.armySid))
                        return this.startPos.Equals(army.startPos);
                    else
                        return false;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (userUid == army.userUid)
                {
                    return this.armySid.Equals(army.armySid);
                }
                else
                {
                    return false;
                }
            }
        }
        public override int GetHashCode()
        {
            // Built from the owner uid and sid, which Equals always compares.
            return (userUid == null ? 0 : userUid.GetHashCode()) ^ armySid.GetHashCode();
        }

        /// <summary>
        /// 比较两者的信息是否相同
        /// 比较状态、起始目标点和时间
        /// </summary>
        /// <param name="_army"></param>
        /// <returns></returns>
        public bool IsEqualMapTimeInfo(MapArmyData _army)
        {
            if (_army == null) return false;
            // Identity must match first; the rest compares route, timing and state to tell whether
            // a stored army needs refreshing from a new server copy.
            if (!_army.Equals(this)) return false;

            if (this.armyType != _army.armyType)
            {
                return false;
            }
            // Compares the private state field, not ServerState, so two copies whose server states
            // map to the same FormationState count as equal here.
            if (this.startPos.Equals(_army.startPos)
                    && this.endPos.Equals(_army.endPos)
                    && this.startTime.Equals(_army.startTime)
                    && this.endTime.Equals(_army.endTime)
                    && this.state.Equals(_army.state))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public int startPosInt
        {
            get
            {
                // Coordinates are truncated to int before MapUtils.UVToInt packs them into one
                // key; endPosInt and originalEndPosInt work the same way.
                return MapUtils.UVToInt((int)startPos.x, (int)startPos.y);
            }
        }
        public int endPosInt
        {
            get
            {
                return MapUtils.UVToInt((int)endPos.x, (int)endPos.y);
            }
        }
        public int originalEndPosInt
        {
            get
            {
                return MapUtils.UVToInt((int)originalEndPos.x, (int)originalEndPos.y);
            }
        }
        public bool IsMineArmy
        {
            get
            {
                // With no player uid, such as before login, nothing counts as mine.
                if (PlayerModel.Inst.Uid == null) return false;

                // Only Role armies can be the player's own; a guild armament army with a matching
                // uid is not.
                return this.userUid == PlayerModel.Inst.Uid && armyType == ArmyType.Role;
            }
        }
        /// <summary>
        /// 是否是本队的队伍了
        /// 因为返回时是两个队伍，所以字段改为了string
        /// </summary>
        public string TeamUID = "0";
        /// <summary>
        /// 是否是本队的队伍了
        /// </summary>
        public bool IsMyTeam
        {
            get
            {
                // Only rally-monster armies can belong to the player's team.
                if (!IsJieJi) { return false; }

                // The team's march data lists every member army; the army counts when any entry
                // belongs to the current player.
                MapMarchData marchData = LineManager.Inst.GetMapMarchDataByTeamUID(TeamUID);
                return marchData.MarchList.FindIndex((MapArmyData p) =>
                {
                    return p.userUid == PlayerModel.Inst.Uid;
                }) > -1;
            }
        }

        /// <summary>
        /// 是否偷窥部队
        /// </summary>
        public bool IsLookBrid
        {
            // Scouting in either direction, outbound or returning.
            get { return this.state == FormationState.LookBrid || this.state == FormationState.LookBrid_GoBack; }
        }

        /// <summary>
        /// 是否为防守部队
        /// </summary>
        public bool IsDefencerArmy
        {
            get {
                // Patrolling and map-city defence both count as defending.
                return this.state == FormationState.Patrol ||
                    this.state == FormationState.Mapcity_Defense;
            }
        }

        /// <summary>
        /// 是否为战友部队
        /// </summary>
        public bool IsFriendArmy
        {
            get
            {
                List<string> myTeamUIDList = TeamMangement.Instance.MyTeamUIDList;
                // A team the player belongs to makes the army friendly, except when it is marching
                // home.
                if (!TeamUID.Equals("0") && myTeamUIDList.Contains(TeamUID) && State != FormationState.March_GoBack)
                {
                    return true;
                }

                // 因为玩家可能会存到联盟，然后再退出联盟。需要判断一下是否在我的联盟里
                if (SociatySystemModel.Inst.HasSociaty() == false)
                {
                    return false;
                }
                // Otherwise it is friendly only if its owner is currently a member of the player's
                // guild.
                return SociatySystemModel.Inst.MySociatyData.GetMemberByUid(this.userUid) != null;
            }
        }

        public bool IsFriendArmyWithCross(bool _isCross)
        {
            return IsFriendArmy;
        }

        public bool HasLine
        {//行军返回进攻集结等待集结等待征召。
            get
            {
                // States in which the army is drawn with a march line on the map; UseArmyFunction
                // also uses this to pick between jumping to the army and jumping to its target.
                return State == FormationState.March ||
                    State == FormationState.March_GoBack ||
                    State == FormationState.TransPort ||
                    this.State == FormationState.JiJieDaGuai ||
                    this.State == FormationState.JiJieXingJunZhong;
            }
        }

        public bool IsArmyGoForFriend
        {
            get
            {
                // Only player-city targets qualify; endPosInfo then holds the target player's uid,
                // which is checked against the guild member list as a decimal string.
                if (endPosype != MapInfoType.role_show)
                {
                    return false;
                }

                if (SociatySystemModel.Inst.HasSociaty() == false)
                {
                    return false;
                }
                if (SociatySystemModel.Inst.MySociatyData.GetMemberByUid(endPosInfo.ToString()) == null)
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsArmyGoForMineCity
        {
            get
            {
                if (endPosype != MapInfoType.role_show)
                {
                    return false;
                }

                // endPosInfo is compared with the player's uid as a decimal string.
                if (PlayerModel.Inst.Uid != endPosInfo.ToString())
                {
                    return false;
                }

                if (State != FormationState.March)
                {
                    return false;
                }

                // The city covers four tiles: its anchor plus (0,-1), (1,0) and (1,-1). For a city
                // at (100,200), targets (100,199), (101,200) and (101,199) also match.
                if (endPos == MapModel.Instance.myCityMapPos ||
                    endPos == MapModel.Instance.myCityMapPos + new Vector2(0, -1) ||
                    endPos == MapModel.Instance.myCityMapPos + new Vector2(1, 0) ||
                    endPos == MapModel.Instance.myCityMapPos + new Vector2(1, -1))
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsArmyGoForMe
        {
            get
            {
                // Covers the player's city through a full check, or one of the player's resource
                // tiles through CityEarlyWarningModel.
                return IsArmyGoForMineCity || CityEarlyWarningModel.Inst.IsArmyGoForMineRes1(this);
            }
        }

        public bool TargetPosFight
        {
            get
            {
                bool result = false;

                // Returning, rally-marching and scouting armies never fight at their target.
                if (this.State == FormationState.March_GoBack ||
                    this.State == FormationState.JiJieXingJunZhong ||
                    this.State == FormationState.LookBrid ||
                    this.State == FormationState.LookBrid_GoBack)
                {
                    return false;
                }

                // A rally against a monster always ends in a fight.
                if(this.State == FormationState.JiJieDaGuai)
                {
                    return true;
                }

                switch (endPosype)
                {
                    case MapInfoType.role_show:
                        result = this.ServerState == FormationServerState.March;
                        break;
                    case MapInfoType.monster:
                    case MapInfoType.monsterBoss:
                    case MapInfoType.TeamBoss:
                        // A monster target fights only while a tile still exists at the original
                        // target position.
                        MapTileData monster = MapModel.Instance.GetMapTileData(originalEndPosInt);
                        result = monster != null;
                        break;
                    case MapInfoType.SociatyBuilding:
                    case MapInfoType.TownBuilding:
                        MapTileData buildingdata = (MapModel.Instance.GetMapTileData(originalEndPosInt));
                        if (buildingdata == null)
                        {
                            return false;
                        }

                        // A building target fights unless the building belongs to the player's
                        // guild.
                        MapTileBuildingData data = (buildingdata as MapTileBuildingData);
                        result = !data.IsMySociatyData;
                        break;
                    case MapInfoType.mapcity:
                        // A map city is fought while marching to it or in Map_In_To_Out_Fight.
                        // Target types not listed keep the default false.
                        result = this.ServerState == FormationServerState.March || this.ServerState == FormationServerState.Map_In_To_Out_Fight;
                        break;
                }
                return result;
            }
        }

        public bool IsArmyEndForrMineCity
        {
            get
            {
                // Unlike IsArmyGoForMineCity, this checks neither the state nor the four-tile
                // footprint, only that the target uid is the player's.
                if (endPosype != MapInfoType.role_show)
                {
                    return false;
                }

                if (PlayerModel.Inst.Uid != endPosInfo.ToString())
                {
                    return false;
                }

                return true;
            }
        }
        public bool IsArmyEndForMe
        {
            get
            {
                return IsArmyEndForrMineCity || CityEarlyWarningModel.Inst.IsArmyTagetForMineRes1(this);
            }
        }
        public float MoveDistance
        {
            get
            {
                // Tile distance is scaled by the global MapNorSize setting. For example, a 5-tile
                // route with size 100 gives 500.
                int nyBase = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.MapNorSize));
                return (Vector2.Distance(startPos, endPos) * nyBase);
            }
        }
        public int NeedTime
        {
            get
            {
                // An endTime of -1 passes through as -1 instead of producing a negative duration.
                if (endTime == -1) { return -1; }
                return endTime - startTime;
            }
        }
        public int BaseNeedTime
        {
            get
            {
                // Travel time without speed items, truncated to whole seconds. For example,
                // distance 500 at base speed 10 gives 50.
                return (int)(MoveDistance / baseSpeed);
            }
        }

        public MSGQueueType QueueType
        {
            get
            {
                // Scouting armies get the scout queue first. Other armies owned by the player go
                // to Formation, and the rest to OtherArmyState.
                if (IsLookBrid)
                {
                    return MSGQueueType.LookBrid;
                }
                else if (IsMineArmy && !IsLookBrid)
                {
                    return MSGQueueType.Formation;
                }
                else
                {
                    return MSGQueueType.OtherArmyState;
                }
            }
        }

        public MSGQueueType OtherQueueType
        {
            get
            {
                return MSGQueueType.OtherServerOtherArmyState;
            }
        }

        public MSGQueueItemData GetMSGQueueItemData()
        {
            // Snapshot of sid, title, queue type and timing for the message queue; Arg keeps a
            // reference to this army so queue users can reach it later.
            MSGQueueItemData data = new MSGQueueItemData();
            data.SID = armySid;
            data.DisplayTitle = GetFormantionStateName(State);
            data.QueueType = QueueType;
            data.StartTime = startTime;
            data.NeedTime = NeedTime;
            data.Arg = this;
            return data;
        }
        public MSGQueueItemData GetOtherMSGQueueItemData()
        {
            MSGQueueItemData data = new MSGQueueItemData();
            data.SID = armySid;
            data.DisplayTitle = GetFormantionStateName(State);
            // Same as GetMSGQueueItemData except for the queue type.
            data.QueueType = OtherQueueType;
            data.StartTime = startTime;
            data.NeedTime = NeedTime;
            data.Arg = this;
            return data;
        }
        public string GetFormantionStateName(FormationState _state)
        {
            // The language key uses the numeric state. For example, a state whose value is 3 reads
            // "Formation_State_3".
            return Lang.get("Formation_State_" + ((int)_state).ToString());
        }

        /// <summary>
        /// 获取模型的路径
        /// </summary>
        public string ModelPath
        {
            get
            {
                // Resolved through Config, so the model follows the current armyType.
                return Config.modelPath;
            }
        }

        /// <summary>
        /// 计算当前采集量
        /// </summary>
        /// <param name="speedtime"></param>
        /// <param name="callback"></param>
        public void CalcNowCollectCount(int speedtime, CallBack<int> callback)
        {
            // With no callback nothing happens. Armies that aren't gathering at a resource tile
            // report 0. Otherwise the callback gets the total, either at once or after a server
            // round trip.
            if (callback == null)
            {
                return;
            }

            if (MapInfoType.resource != this.endPosype)
            {
                callback.Invoke(0);
                return;
            }

            if (State != FormationState.Collect)
            {
                callback.Invoke(0);
                return;
            }

            // The addition rates are not yet known. If a request is already pending the answer is
            // 0; otherwise one request is sent.
            if (this.collectAdditionList == null)
            {
                if (isSend)
                {
                    callback.Invoke(0);
                    return;
                }

                isSend = true;
                // Clears the pending flag after 5 seconds even when no response arrives, so a
                // later call can ask again.
                TimerManager.AddTimer(5f, () =>
                {
                    if (this == null)
                    {
                        return;
                    }
                    isSend = false;
                }, true, false);
                // 请求资源点信息
                GameNetBase.getNet<MapNet>().GetMapResInfo(endPosInt.ToString(), (object msg) =>
                {
                    MapTileData tileData = msg as MapTileData;
                    // The response fills additions, carry capacity and the amount already gathered
                    // from the tile's army data. Later calls then take the synchronous branch.
                    this.collectAdditionList = tileData.armyData.collectAdditionList;
                    this.bear = tileData.armyData.bear;
                    this.collectCount = tileData.armyData.collectCount;
                    // The resource config is keyed by endPosInfo, and output[1] is read as the
                    // base hourly rate.
                    int resBaseSpeed = (int)TileMapData.GetResConfig((int)endPosInfo).output[1];
                    callback.Invoke(this.CalcCollectCount(speedtime, resBaseSpeed));
                    isSend = false;
                });

                return;
            }
            else
            {
                MapResourseConfig config = TileMapData.GetResConfig((int)endPosInfo);
                int baseSpeed = (int)config.output[1];

                callback.Invoke(this.CalcCollectCount(speedtime, baseSpeed));
            }
        }

        /// <summary>
        /// 获取当前采集量
        /// 如果为使用当前素材的客户端，不可用
        /// </summary>
        /// <param name="spendtime"></param>
        /// <returns></returns>
        public int GetNowCollectCount(int spendtime)
        {
            // Synchronous version that never sends a request: while the rates are unknown it
            // reaches CalcCollectCount, which logs a warning and returns 0.
            if (this.endPosype != MapInfoType.resource)
            {
                return 0;
            }

            if (this.State != FormationState.Collect)
            {
                return 0;
            }

            if (this.collectAdditionList == null)
            {
                if (isSend)
                {
                    return 0;
                }

                MapResourseConfig config = TileMapData.GetResConfig((int)endPosInfo);
                int baseSpeed = (int)config.output[1];

                return this.CalcCollectCount(spendtime, baseSpeed);
            }
            else
            {
                MapResourseConfig config = TileMapData.GetResConfig((int)endPosInfo);
                int baseSpeed = (int)config.output[1];

                return this.CalcCollectCount(spendtime, baseSpeed);
            }
        }

        /// <summary>
        /// 计算采集量
        /// </summary>
        /// <param name="usetime"></param>
        /// <param name="baseSpeed"></param>
        /// <returns></returns>
        int CalcCollectCount(int usetime, int baseSpeed)
        {
            // Returns 0 outside the Collect state or while the rates are unknown.
            if (State != FormationState.Collect)
            {
                return 0;
            }

            if (collectAdditionList == null)
            {
                HonorCore.Log.Warning("获取采集速率失败，请先通讯获取");
                return 0;
            }

            // 速率 = 基础速率*（1+添加值
            float realBaseSpeed = baseSpeed * (1 + this.collectAdditionList[0]) / 3600;
            float collec = realBaseSpeed * usetime + this.collectCount;
            return (int)collec;
        }

        /// <summary>
        /// 出发队列是否是巡逻返回
        /// </summary>
        /// <returns></returns>
        public bool IsPatrolMarchBackLine()
        {
            // Covers the seven patrol return states, the city return state and the rally-monster
            // return state.
            return ServerState == FormationServerState.Map_Patrol_GoBack1 ||
                    ServerState == FormationServerState.Map_Patrol_GoBack2 ||
                    ServerState == FormationServerState.Map_Patrol_GoBack3 ||
                    ServerState == FormationServerState.Map_Patrol_GoBack4 ||
                    ServerState == FormationServerState.Map_Patrol_GoBack5 ||
                    ServerState == FormationServerState.Map_Patrol_GoBack6 ||
                    ServerState == FormationServerState.Map_Patrol_GoBack7 ||
                    ServerState == FormationServerState.Map_City_GoBack ||
                    ServerState == FormationServerState.JiJieDaGuaiFanHui ||
                    ServerState == FormationServerState.Map_City_GoBack;
        }

        /// <summary>
        /// 点到部队行军线上的距离
        /// </summary>
        /// <param name="v2"></param>
        /// <returns></returns>
        public int GetPointToArmyLineDist(Vector2 v2)
        {
            // Distance from the point to the segment startPos–endPos, floored. For example, 2.7
            // becomes 2.
            return Mathf.FloorToInt((float)MathUtils.PointToSegDist(v2, startPos, endPos));
        }

        /// <summary>
        /// 点到部队行军线上的距离
        /// </summary>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public int GetPointArmyLineToDist(int u, int v)
        {
            // Integer-coordinate form of GetPointToArmyLineDist.
            return this.GetPointToArmyLineDist(new Vector2(u, v));
        }


        public List<PlayerMapFunc> GetTileFuncList()
        {
            // A rally army offers view and speed-up only to members of the player's team. The
            // player's own army gets view, recall in march or rally states, and speed-up. Any
            // other army gets an empty list.
            List<PlayerMapFunc> funcList = new List<PlayerMapFunc>();
            if (IsJieJi)
            {
                if (this.IsMyTeam)
                {
                    funcList.Add(PlayerMapFunc.BuDuiChaKan);
                    funcList.Add(PlayerMapFunc.JiaSu);
                }
            }
            else
            {
                if (IsMineArmy)
                {
                    funcList.Add(PlayerMapFunc.BuDuiChaKan);
                    if (State == FormationState.March ||
                        State == FormationState.JiJieXingJunZhong ||
                        State == FormationState.JiJieDengDai)
                    {
                        funcList.Add(PlayerMapFunc.XingJunZhaoHui);
                    }
                    funcList.Add(PlayerMapFunc.JiaSu);
                }
            }
            return funcList;
        }

        public bool UseArmyFunction(PlayerMapFunc type, params object[] args)
        {
            // The button label is looked up once and passed to the windows opened below.
            string _btnName = MapFuncMenuManage.Inst.GetFuncNameWithType(type);

            switch (type)
            {
                case PlayerMapFunc.BuDuiChaKan:
                    {
                        // Details open only for armies with a march line; rally armies open the
                        // team window with this object, and others open the formation window with
                        // the sid.
                        if (HasLine)
                        {
                            GameAudioManager.Inst.PlayAudioByID(94L);//行军部队详情界面
                            if (IsJieJi)
                            {
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.TeamInfoWindow, ELoadType.Default, this);
                            }
                            else
                            {
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.CheckFormationWindow, ELoadType.Default, armySid);
                            }
                        }
                    }
                    break;
                case PlayerMapFunc.XingJunZhaoHui:
                    {
                        if (IsMineArmy)
                        {
                            if (state == FormationState.March ||
                                State == FormationState.JiJieXingJunZhong ||
                                State == FormationState.JiJieDengDai)
                            {
                                // For rally states, recall means leaving the team. If the team
                                // lookup returns null nothing happens.
                                if (State == FormationState.JiJieXingJunZhong ||
                                    State == FormationState.JiJieDengDai)
                                {//如果是我的队伍则提示离开队伍点击确定后离开。行军征召返回。
                                    TeamInfo info = TeamMangement.Instance.GetTeamByTeamUID(TeamUID);
                                    if (info != null)
                                    {
                                        // Outside the gathering phase only a notice is shown, with
                                        // a different text for captain and member.
                                        if (info.State != TeamState.JiJieZhong)
                                        {
                                            PopViewManager.Instance.ShowFloatView(Lang.get((info.IsCaptain ? "Team_56" : "Team_73")));
                                        }
                                        else
                                        {
                                            // During gathering a confirm dialog leads to a team
                                            // exit; dragon-hole teams use their own exit request.
                                            PopViewManager.Instance.ShowConfirmView2(
                                                Lang.get((info.IsCaptain ? "Team_59" : "Team_60")),
                                                "", "", false, (object[] arg) =>
                                                {
                                                    if (info is DragonHoleTeamInfo)
                                                    {
                                                        GameNetBase.getNet<TeamNet>().MagicDragonTeamExit(info.TeamUID, null);
                                                    }
                                                    else
                                                    {
                                                        GameNetBase.getNet<TeamNet>().TeamExit(info.TeamUID, null);
                                                    }
                                                });
                                        }
                                    }
                                }
                                else
                                {

                                    // A plain march opens the recall window with the destination
                                    // name; the callback runs with the item chosen to pay for the
                                    // recall.
                                    MapFuncMenuManage.Inst.GetArmyDestinationInfo(this, (string targetName) =>
                                    {
                                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapArmyFuncWindow,
                                            ELoadType.Default,
                                            MapArmyFuncWindow.State.GoBack, this,
                                            _btnName, new CallBack<ItemData>((ItemData costData) =>
                                        {
                                            // Reads the current copy from the Formation queue by
                                            // sid, so timing reflects any updates since the menu
                                            // opened.
                                            MSGQueueItemData msgItemData = MSGQuequeManager.Inst.GetMSGQueue(armySid, MSGQueueType.Formation);
                                            MapArmyData data = msgItemData.Arg as MapArmyData;

                                            // Distance already travelled is the full distance
                                            // minus the remaining seconds times RunSpeed, and the
                                            // return time is that distance at base speed, rounded
                                            // up. For example, 500 total with 20 s left at speed
                                            // 10 gives 300 travelled, which at base 10 is 30 s.
                                            float straveldDis = data.MoveDistance - (data.endTime - TimeKit.GetSecondTime()) * data.RunSpeed;
                                            float backorigidist = straveldDis / data.BaseSpeed;
                                            int includsec = Mathf.CeilToInt(backorigidist);
                                            GameNetBase.getNet<MapNet>().ArmyRecall(armySid,
                                                                    originalEndPosInt.ToString(),
                                                                    includsec, costData.IsResType,
                                                                    (object msg) =>
                                                                    {
                                                                        // Only after the server accepts the recall are the
                                                                        // menu hidden, the item removed and the effect
                                                                        // shown.
                                                                        MapFuncMenuManage.Inst.HideFuncMenu();
                                                                        BagManager.Inst.RemoveItemData(costData, costData.count);
                                                                        GameAudioManager.Inst.PlayAudioByID(94L);//行军返回已确认

                                                                        //显示速度道具使用了的效果
                                                                        Main.Inst.GlobalEvent.DispatchEvent(eName.OnShowSpeedCostEffect);
                                                                    });
                                        }), targetName);
                                    });
                                }
                            }
                        }
                    }
                    break;
                case PlayerMapFunc.JiaSu:
                    {
                        if (IsMineArmy || IsMyTeam)
                        {
                            int targetPos = 0;
                            // Both outbound and returning states target originalEndPosInt; any
                            // other state gives false without opening a window.
                            if (State == FormationState.March ||
                                State == FormationState.LookBrid ||
                                State == FormationState.TransPort)
                            {
                                targetPos = originalEndPosInt;
                            }
                            else if (State == FormationState.March_GoBack ||
                                    State == FormationState.LookBrid_GoBack ||
                                    State == FormationState.JiJieDaGuai ||
                                    State == FormationState.JiJieXingJunZhong)
                            {
                                targetPos = originalEndPosInt;
                            }
                            else
                            {
                                return false;
                            }
                            // The speed-item limit comes from the config for the player's current
                            // VIP level.
                            VipConfig _VipConfig = ConfigManager.Instance.GetConfigFromDic<VipConfig>(PlayerModel.Inst.VipLv);

                            // A VIP limit of 0 or less means no limit here. The second check,
                            // inside the callback, follows the same rule.
                            if (_VipConfig.ArmySpeedTime > 0 &&
                                UseSpeedItemCount >= _VipConfig.ArmySpeedTime)
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.get("Vip_Speed_Item_Limit", _VipConfig.ArmySpeedTime));
                                return false;
                            }

                            MapFuncMenuManage.Inst.GetArmyDestinationInfo(this, (string targetName) =>
                            {
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapArmyFuncWindow,
                                    ELoadType.Default,
                                    IsJieJi ? MapArmyFuncWindow.State.TeamSpeedUp : MapArmyFuncWindow.State.NormalSpeedUp,
                                    this, _btnName,
                                    new CallBack<ItemData>((ItemData costData) =>
                                {
                                    // Checked again at confirm time, because a success response
                                    // may have raised UseSpeedItemCount while the window was open.
                                    if (_VipConfig.ArmySpeedTime > 0 &&
                                        UseSpeedItemCount >= _VipConfig.ArmySpeedTime)
                                    {
                                        PopViewManager.Instance.ShowFloatView(
                                            Lang.get("Vip_Speed_Item_Limit", _VipConfig.ArmySpeedTime));
                                        return;
                                    }
                                    GameNetBase.getNet<MapNet>().ArmySpeedUp(armySid,
                                                                targetPos.ToString(),
                                                                (int)costData.sid,
                                                                costData.IsResType,
                                                                this.IsJieJi,
                                                                (object msg) =>
                                                                {
                                                                    GameAudioManager.Inst.PlayAudioByID(94L); //道具提速
                                                                    BagManager.Inst.RemoveItemData(costData, costData.count);
                                                                    // Incrementing through the property doubles RunSpeed
                                                                    // via its setter.
                                                                    this.UseSpeedItemCount++;

                                                                    //显示速度道具使用了的效果
                                                                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnShowSpeedCostEffect);
                                                                });
                                }), targetName);
                            });
                        }
                    }
                    break;

                case PlayerMapFunc.DingWeiQianWang:
                    {
                        // Switches to the map view first, then jumps to the moving army, or, when
                        // it has no march line, to its end tile with the menu open.
                        FunctionGuide.Instance.GuideMapView(() =>
                        {
                            if (this.HasLine)
                            {
                                MapViewController.JumpMapArmy(this);
                            }
                            else
                            {
                                // 行军站，跳转到行军目标
                                MapViewController.JumpMapPoint((int)this.endPos.x, (int)this.endPos.y, MapJumpType.OpenMenu);
                            }
                        });
                    }
                    break;
            }
            // Reached for every handled type and for types with no case; false comes only from the
            // speed-up early exits.
            return true;
        }

        /// <summary>
        /// Virtual, so a subclass can change the icon per function type; the base uses the shared
        /// map lookup.
        /// </summary>
        public virtual string GetArmyFuncIcon(PlayerMapFunc type)
        {
            return MapUtils.GetFuncIconName(type);
        }
    }
}
