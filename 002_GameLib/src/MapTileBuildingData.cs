/*
 * Holds one map building tile's client-side state and works out its live values from the last
 * server snapshot plus elapsed time. The server supplies a level, HP, a service state, its start
 * time and often its duration. Lv, GetCurrentHP, GetCurMaxHP and GetCurBuildingState project these
 * forward with TimeKit.GetSecondTime and leave the stored fields unchanged, except that
 * lastPatrolTime is stamped once. Config is loaded lazily by InfoSid, and the parent town's tile
 * type selects which config tables supply costs, times and attributes. GetTileFuncList builds the
 * action menu for a tile, and UseMapTileFunction validates the chosen action, then opens a window
 * or sends a request.
 */
using System;
using System.Collections.Generic;
using HonorCore.Config;
using GameLib;
using HonorCore.Time;
using HonorCore.Misc;
using HonorCore.Net;
using UnityEngine;
using HonorCore;
using HonorFore.Asset;

namespace GameLib
{
    // 地图建筑数据
    public class MapTileBuildingData : MapTileData
    {
        /// <summary>
        /// Cache behind the Config property, filled on first access. Being private and assigned
        /// only there, it keeps the first config loaded for the object's lifetime.
        /// </summary>
        private MapBuildingConfig config;
        // 当前服务器Hp
        public int CurServerHP { get; set; }
        // 所属父城的位置
        public int ParentTownUVPos = 0;

        // 所属父城数据
        public MapTileTownData ParenTileTownData
        {
            // Looks the parent town up again on every access. The as-cast yields null when the
            // tile at ParentTownUVPos is not a town tile, which is why UseMapTileFunction checks
            // for null before using it.
            get { return MapModel.Instance.GetMapTileData(ParentTownUVPos, true) as MapTileTownData; }
        }

        // 出征队伍攻击时，每秒增加的建造值
        public float ArmyBuildingSpeed { get; set; }
        // 建筑的出征队伍开始建造的时间
        public int ArmyStartBuildingTime { get; set; }

        //  0-空闲 (空闲状态下又可以进行升级，建造，修理操作) 1-升级&建造 2-修理 3-出征中（暂时不用，因为出征时候会生成相应的队伍对象）
        public MapBuildingState BuildingServceState { get; set; }
        // 服务建筑状态开始的时间
        public int BuildingServceStateStartTime { get; set; }

        // 服务器等级
        public int ServerLv;

        /// <summary>
        /// A negative value means the server gave no duration for the current state, and
        /// GetProductCostTime then falls back to the configured production time.
        /// </summary>
        public int BuildingStateNeedTime { get; set; } = -1;// 建筑目前状态所需要的时间 （用于升级，修理，建造）

        // 建筑所在区域（二维坐标点列表）
        protected Dictionary<int, List<int>> AreaPointDic = new Dictionary<int, List<int>>();

        // 建筑修理时，需要修理的Hp
        public int RepairAllHp { get; set; }

        /// <summary>
        /// Together with buildingServceStateTime2, this is read only by GetCurMaxHP while
        /// Destorying. If the building was upgrading or being built when destruction began, the gap
        /// between the two start times shows how far that work had got.
        /// </summary>
        public MapBuildingState buildingServceState2;
        public int buildingServceStateTime2 { get; set; }

        // 改建筑对应的城所能贡献的贡献值 万分比
        public int servceDonateValue;
        // 改建筑对应的城所能贡献的贡献值 万分比
        public int servceDonateValueRepaie;
        // 可用驻防军队数量
        public int defArmyNum;
        // 可用驻防军队页码数
        public int defArmyPageNum;
        // 建筑效果使用时间CD
        public int lastEffectUseTime { get; set; }
        // 建筑驻防效果使用次数
        public int currEffectUseTimes { get; set; }
        // 检测巡逻队的时间
        public int lastPatrolTime { get; set; }

        /// <summary>
        /// Owning society id, compared in IsMySociatyData and passed to the ally check before
        /// sending troops.
        /// </summary>
        public string SocUid;

        public string SocName;

        public int SocFlag;

        // 建筑类型
        public MapBuildingDetailType BuildingDetailType
        {
            get { return Config.MapBuildingDetailType; }
        }

        // 所属父城的类型
        public TileDataType TownTileDataType
        {
            get
            {
                TileDataType parentType = TileDataType.none;
                // Only town buildings take their parent town's sprite id as the tile type. Society
                // buildings and any other info type get none, and every cost, time and attribute
                // lookup receives this value.
                switch (Config.MapInfoType)
                {
                    case MapInfoType.TownBuilding:
                        parentType = (TileDataType)ParenTileTownData.spriteId;
                        break;
                    case MapInfoType.SociatyBuilding:
                        parentType = TileDataType.none;
                        break;
                }
                return parentType;
            }
        }

        public MapBuildingConfig Config
        {
            get
            {
                // The ??= loads the config only while the cache is null, so repeated property
                // reads cost one dictionary lookup in total.
                config ??= ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(this.InfoSid);
                return config;
            }
        }

        public MapTileBuildingData()
        {
            // New objects start Idle, so every time-projecting getter takes its plain branch until
            // the server state is assigned.
            this.BuildingServceState = MapBuildingState.Idle;
        }

        // 返回当前的HP值 推算时间
        public virtual int GetCurrentHP()
        {
            return GetCurrentHPAction();
        }
        private int GetCurrentHPAction()
        {
            // Starts from the server HP and adds what has built up since the state began. For
            // Building or Upgrading, with ServerLv 2, default HP 1000 at level 2 and 1600 at level
            // 3, and an upgrade cost of 600 s, speed is 1 HP/s. If the army started at the state
            // start and 300 s have passed, condTime is 300 and HP rises by 300.
            float curHp = CurServerHP;
            if (this.BuildingServceState == MapBuildingState.Building || this.BuildingServceState == MapBuildingState.Upgrading)
            {
                int curTime = TimeKit.GetSecondTime();
                int upCostTime = GetUpgradeCostTime(ServerLv);
                int tempTime = curTime - this.BuildingServceStateStartTime;
                int upendTime = this.BuildingServceStateStartTime + upCostTime;
                int curDefHp = GetDefaultHpByLv(ServerLv);
                int nextDefHp = GetDefaultHpByLv(ServerLv + 1);
                int pD = nextDefHp - curDefHp;
                float speed = pD / (float)upCostTime;
                // Time is counted from ArmyStartBuildingTime, not from the state start, and is
                // capped at the upgrade's end time, so growth stops once the upgrade period is
                // over.
                int condTime = Mathf.Min(curTime - this.ArmyStartBuildingTime, upendTime - this.ArmyStartBuildingTime);
                if (condTime > 0)
                {
                    curHp += speed * condTime;
                }
                else if (upCostTime == 0)
                {
                    curHp += pD;
                }
                //增加出征队伍的建造值
                if (this.BuildingServceState == MapBuildingState.Building)
                {
                    // ArmyBuildingSpeed is per hour, so it is divided by 3600 to get a per-second
                    // rate. For example, 7200 per hour over 10 s adds 20 HP. This applies only to
                    // Building, not to Upgrading.
                    curHp += this.ArmyBuildingSpeed / 3600 * condTime;
                }
            }
            else if (this.BuildingServceState == MapBuildingState.Repairing)
            {
                // Repair adds elapsed seconds times the repair ratio, capped at RepairAllHp. With
                // a ratio of 2.5 and 40 s elapsed, the gain is 100, or RepairAllHp if that is
                // lower.
                int curTime = TimeKit.GetSecondTime() - this.BuildingServceStateStartTime;    // 当前时间 
                int curSpeed = (int)(curTime * Config.GetRepairRatio(Lv, TownTileDataType));
                curHp += Mathf.Min(curSpeed, RepairAllHp);
            }

            // Whatever the state, the result is clamped to the current maximum from GetCurMaxHP
            // and truncated to int.
            return (int)Mathf.Min(GetCurMaxHP(), curHp);
        }

        /// <summary>
        /// Same repair projection as in GetCurrentHPAction, but it is applied whatever the state
        /// and is capped neither by RepairAllHp nor by max HP.
        /// </summary>
        public int RapairingHp()
        {
            int curHP = CurServerHP;
            int curTime = TimeKit.GetSecondTime();
            int tempTime = curTime - this.BuildingServceStateStartTime;
            int repairingHp = (int)(tempTime * Config.GetRepairRatio(Lv, TownTileDataType));
            curHP = curHP + repairingHp;
            return curHP;
        }

        /// <summary>
        /// 获取当前建筑的（+（可能存在的）队伍建造）Hp上限
        /// </summary>
        /// <returns></returns>
        public int GetCurMaxHP()
        {
            // While building or upgrading, the cap moves linearly from the current level's HP to
            // the next level's HP. With 1000 and 1600 over 600 s, 150 s in gives Lerp at 0.25,
            // which is 1150. Once the time has run out, the next level's HP is returned.
            if (this.BuildingServceState == MapBuildingState.Building || this.BuildingServceState == MapBuildingState.Upgrading)
            {
                int cost = GetUpgradeCostTime(ServerLv);
                {
                    int time = TimeKit.GetSecondTime() - this.BuildingServceStateStartTime;
                    if (time < cost)
                    {
                        int curDefHp = GetDefaultHpByLv(ServerLv);
                        int nextDefHp = GetDefaultHpByLv(ServerLv + 1);
                        return (int)Mathf.Lerp(curDefHp, nextDefHp, time / (float)cost);
                    }
                    else
                    {
                        return GetDefaultHpByLv(ServerLv + 1);
                    }
                }
            }
            else if (this.BuildingServceState == MapBuildingState.Destorying)
            {
                if (this.buildingServceState2 == MapBuildingState.Upgrading || this.buildingServceState2 == MapBuildingState.Building)
                {
                    int cost = GetUpgradeCostTime(ServerLv);
                    // During destruction, the interpolation uses the fixed gap between the
                    // destruction start and the earlier upgrade start, so the cap stays frozen at
                    // the point where the upgrade was interrupted.
                    int time = this.BuildingServceStateStartTime - this.buildingServceStateTime2;
                    if (time < cost)
                    {
                        int curDefHp = GetDefaultHpByLv(ServerLv);
                        int nextDefHp = GetDefaultHpByLv(ServerLv + 1);
                        return (int)Mathf.Lerp(curDefHp, nextDefHp, time / (float)cost);
                    }
                    else
                    {
                        return GetDefaultHpByLv(ServerLv + 1);
                    }
                }
            }
            return GetDefaultHpByLv(ServerLv);
        }
        // 获取某级建筑的最大Hp
        public int GetDefaultHpByLv(int _lv)
        {
            // Level 0 means not built yet, so its max HP is 0 without any config lookup.
            if (_lv == 0)
            {
                return 0;
            }

            return GetAttrValue(_lv, MapBuildingAttributeType.HP);
        }

        // 获取某等级的属性列表
        public List<KeyValuePair<MapBuildingAttributeType, int>> GetAttrList(int _lv, TileDataType _type)
        {
            return Config.GetAttrList(_lv, _type);
        }

        // 获取建筑开放的最大等级
        public virtual int OpenMaxLv
        {
            get { return Config.openMaxLv; }
        }
        // 获取建筑是否早已升到最大等级
        public bool IsLvMax
        {
            get
            {
                // Lv is the projected level, so this turns true as soon as a timed upgrade to the
                // open maximum has elapsed, before the server confirms it.
                return Lv >= (this.OpenMaxLv);
            }
        }

        public override int Lv
        {
            get
            {
                // For Upgrading and Building, the level is reported as ServerLv + 1 once the timer
                // has run out or when the step takes zero seconds. For example, with a start at
                // 1000 and a cost of 600, it reads ServerLv + 1 from second 1600 on. Every other
                // state returns ServerLv.
                switch (this.BuildingServceState)
                {
                    case MapBuildingState.Upgrading:
                        {
                            if (GetUpgradeCostTime(ServerLv) == 0)
                            {
                                return ServerLv + 1;
                            }
                            if ((this.BuildingServceStateStartTime + GetUpgradeCostTime(ServerLv)) <= TimeKit.GetSecondTime())
                            {
                                return ServerLv + 1;
                            }
                            break;
                        }
                    case MapBuildingState.Building:
                        {
                            if (GetUpgradeCostTime(ServerLv) == 0)
                            {
                                return ServerLv + 1;
                            }
                            if ((this.BuildingServceStateStartTime + GetUpgradeCostTime(ServerLv)) <= TimeKit.GetSecondTime())
                            {
                                return ServerLv + 1;
                            }
                            break;
                        }
                }
                return ServerLv;
            }
        }

        public virtual MapBuildingState GetCurBuildingState()
        {
            return GetCurBuildingStateAction();
        }
        //根据建筑当前状态需要时间 检查开始状态到目前经历的时间 计算处理当前经历的状态和需要操作的行为
        private MapBuildingState GetCurBuildingStateAction()
        {
            // Keeps the server state unless that state is timed and its time has passed. Lasting
            // states such as Idle, Destroyed or Destorying are returned unchanged.
            MapBuildingState curState = this.BuildingServceState;

            switch (this.BuildingServceState)
            {
                case MapBuildingState.Upgrading:
                case MapBuildingState.Repairing:
                case MapBuildingState.Rebuilding:
                    // A finished upgrade, repair or rebuild becomes Idle if projected HP is still
                    // positive, otherwise Destroyed. Note that GetCurrentHP in turn reads the
                    // server state, not this projected one.
                    if (this.BuildingServceStateStartTime + BuildingStateNeedTime <= TimeKit.GetSecondTime())
                    {
                        curState = GetCurrentHP() > 0 ? MapBuildingState.Idle : MapBuildingState.Destroyed;
                    }
                    break;
                case MapBuildingState.Building:
                    // Building takes its duration from GetProductCostTime, which prefers the
                    // server-given duration and falls back to the configured production time.
                    int needTime = this.GetProductCostTime(ServerLv);
                    if (BuildingServceStateStartTime + needTime <= TimeKit.GetSecondTime())
                    {
                        curState = MapBuildingState.Idle;
                    }
                    // Patrol-camp buildings get lastPatrolTime stamped the first time they are
                    // seen Idle here. Zero marks it as unset, so the stamp is written only once.
                    // This is the only side effect of the state check.
                    if (curState == MapBuildingState.Idle && lastPatrolTime == 0 && BuildingEffectType == MapBuildingEffectType.PatrolTheCamp)
                    {
                        lastPatrolTime = TimeKit.GetSecondTime();
                    }
                    break;
            }
            return curState;
        }

        // 获取下一个可以运行的状态
        public virtual MapBuildingOperateType GetNextMayOperateState()
        {
            return MapBuildingOperateType.None;
        }
        // 获取建造需要的资源价格类型
        public long GetProductCostRes(int lv, ResType resType)
        {
            // The dictionary indexer throws KeyNotFoundException if the level's cost table lacks
            // resType. Negative configured amounts are reported as 0.
            long res = Config.GetProductCostResDic(lv, TownTileDataType)[resType];
            if (res < 0)
            {
                res = 0;
            }
            return res;
        }
        // 获取建造需要的时间
        public int GetProductCostTime(int lv)
        {
            // The -1 default, or any negative value, selects the configured production time for
            // the given level. Otherwise the server duration is used whatever level is passed.
            if (this.BuildingStateNeedTime < 0)
            {
                return GetAttrValue(lv, MapBuildingAttributeType.ProductCostTime);
            }
            else
            {
                {
                    return this.BuildingStateNeedTime;
                }
            }
        }

        // 根据建筑状态获取对应颜色
        public Color GetStateColor(MapBuildingState _state)
        {
            // Attack shows red and Idle shows quality green. Every other state, listed or not,
            // falls to a light grey with 219/255 on each channel.
            switch (_state)
            {
                case MapBuildingState.Atk:
                    return ColorTools.red;
                case MapBuildingState.Idle:
                    return ColorTools.Qulity_Green;
                case MapBuildingState.Upgrading:
                case MapBuildingState.Building:
                case MapBuildingState.CD:
                default:
                    return new Color(219 / 255f, 219 / 255f, 219 / 255f, 1f);
            }
        }

        public override string Name
        {
            get
            {
                return this.Config.name;
            }
        }

        // 获取建筑图
        public virtual string MapIconPath
        {
            get { return Config.mapSpriteName; }
        }

        public override string UIIconPath
        {
            // Built once from the terrain-specific icon path plus the config icon name, then
            // cached for later reads.
            get { return uiIconPath ??= MapModel.Instance.GetIconPath(TreeainType, false) + Config.UIIconName; }
        }
        private string uiIconPath;

        public int CurrentDestroyCd
        {
            get
            {
                // An empty table means no destruction cooldown. Otherwise the level is clamped to
                // the last entry, so with 3 entries, Lv 5 reads index 2.
                if (Config.destoryTimeCost.Length == 0)
                {
                    return 0;
                }
                int ind = Mathf.Min(Lv, Config.destoryTimeCost.Length - 1);
                return Config.destoryTimeCost[ind];
            }
        }

        // 获取建筑对应操作的资源价格列表
        public Dictionary<ResType, long> GetOperateCostResTypes(MapBuildingOperateType operateType)
        {
            // An operation type with no case returns this empty dictionary. The Product, Rebuild
            // and Repair cases replace it with the dictionary returned by the config.
            Dictionary<ResType, long> _types = new Dictionary<ResType, long>();
            switch (operateType)
            {
                case MapBuildingOperateType.Product:
                    _types = Config.GetProductCostResDic(Lv, TownTileDataType);
                    break;
                case MapBuildingOperateType.Rebuild:
                    _types = Config.GetRebuildCostDic(Lv, TownTileDataType);
                    break;
                case MapBuildingOperateType.Repair:
                case MapBuildingOperateType.None:
                    // Repair, and None, price the missing HP, which is the default max at the
                    // projected level minus the projected current HP.
                    _types = Config.GetRepairCostDic(Lv, GetDefaultHpByLv(Lv) - GetCurrentHP(), TownTileDataType);
                    break;
                case MapBuildingOperateType.CancleProduct:
                    Dictionary<ResType, long> productCost = Config.GetProductCostResDic(Lv, TownTileDataType);
                    foreach (KeyValuePair<ResType, long> _type in productCost)
                    {
                        // Cancelling refunds half of each cost, with integer division truncating,
                        // so 15 becomes 7.
                        _types.Add(_type.Key, _type.Value / 2);
                    }
                    break;
                case MapBuildingOperateType.CancleRebuild:
                    Dictionary<ResType, long> rebuildCost = Config.GetRebuildCostDic(Lv, TownTileDataType);
                    foreach (KeyValuePair<ResType, long> _type in rebuildCost)
                    {
                        _types.Add(_type.Key, _type.Value / 2);
                    }
                    break;
            }

            return _types;
        }

        public virtual int GetCurStateLeftTime()
        {
            return GetCurStateLeftTimeAction();
        }

        private int GetCurStateLeftTimeAction()
        {
            int leftTime = 0;
            // Uses the projected state, so a timer that has already run out reports no remaining
            // time. Negative results are also clamped to 0.
            switch (GetCurBuildingState())
            {
                case MapBuildingState.Upgrading:
                case MapBuildingState.Rebuilding:
                    leftTime = (BuildingStateNeedTime - (TimeKit.GetSecondTime() - BuildingServceStateStartTime));
                    break;
                case MapBuildingState.Repairing:
                    // Remaining repair time comes from GetRepairCostTime, which is based on the
                    // full RepairAllHp amount, minus the time already spent.
                    leftTime = GetRepairCostTime() - (TimeKit.GetSecondTime() - BuildingServceStateStartTime);
                    break;
                case MapBuildingState.Destorying:
                    leftTime = CurrentDestroyCd - (TimeKit.GetSecondTime() - BuildingServceStateStartTime);
                    break;
            }
            return leftTime >= 0 ? leftTime : 0;
        }
        public int GetStateCostTime(MapBuildingState state)
        {
            // Any state without a timer, such as Idle, costs 0 seconds.
            int costTime = 0;
            switch (state)
            {
                case MapBuildingState.Upgrading:
                    costTime = GetUpgradeCostTime(Lv);
                    break;
                case MapBuildingState.Rebuilding:
                    costTime = GetRebuildCostTime();
                    break;
                case MapBuildingState.Repairing:
                    costTime = GetRepairCostTime();
                    break;
                case MapBuildingState.Building:
                    costTime = GetProductCostTime(Lv);
                    break;
                case MapBuildingState.Destorying:
                    costTime = CurrentDestroyCd;
                    break;
            }
            return costTime;
        }
        // 获取建筑修理花费的时间
        public int GetRepairCostTime()
        {
            int costTime = 0;
            MapBuildingState curState = GetCurBuildingState();
            if (curState == MapBuildingState.Repairing)
            {
                // During repair, the time is RepairAllHp divided by the per-second ratio,
                // truncated. For example, 500 HP at 2.5 gives 200 s. Otherwise it is the currently
                // missing HP divided by the same ratio.
                costTime = (int)(this.RepairAllHp / this.Config.GetRepairRatio(Lv, TownTileDataType));
            }
            else
            {
                costTime = (int)(((GetDefaultHpByLv(Lv) - GetCurrentHP()) / Config.GetRepairRatio(Lv, TownTileDataType)));
            }
            return costTime;
        }
        // 获取建筑升级花费的时间
        public int GetUpgradeCostTime(int _lv)
        {

            // At or above the open maximum level there is no further upgrade, so the time is 0. Lv
            // relies on this zero to report the next level at once.
            if (_lv >= OpenMaxLv)
            {
                return 0;
            }
            // While upgrading, the server-given duration takes precedence over the configuration.
            // The server state is read here, not GetCurBuildingState, which calls back into this
            // method through GetCurrentHP once the timer has run out.
            if (this.BuildingServceState == MapBuildingState.Upgrading)
            {
                return BuildingStateNeedTime;
            }
            return Config.GetUpgradeCostTime(_lv, TownTileDataType);
        }
        // 获取建筑重建花费的时间
        public int GetRebuildCostTime()
        {
            MapBuildingState curState = GetCurBuildingState();
            if (curState == MapBuildingState.Rebuilding)
            {
                return BuildingStateNeedTime;
            }
            return Config.GetTownBuildingAttr(Lv, MapBuildingAttributeType.RebuildCostTime, TownTileDataType);
        }

        // 获取升级需要花费的某种资源类型数量
        public long GetUpgradeCost(int _lv, ResType type)
        {
            // Returns 0 only above the open maximum (strict >), whereas GetUpgradeCostTime already
            // returns 0 at the maximum. A missing resource key makes the indexer throw.
            if (_lv > this.OpenMaxLv)
            {
                return 0;
            }
            return Config.GetUpgradeCostDic(_lv, TownTileDataType)[type];
        }

        // 获取升级需要花费的最大资源数量
        public long GetMaxUpgeadeCost(int _lv)
        {
            if (_lv > this.OpenMaxLv)
            {
                return 0;
            }
            Dictionary<ResType, long> dic = Config.GetUpgradeCostDic(_lv, TownTileDataType);
            // Adds the amounts of every resource type in the level's upgrade cost, so two types
            // costing 100 and 50 give 150.
            Dictionary<ResType, long>.Enumerator enumerator = dic.GetEnumerator();
            long count = 0;
            while (enumerator.MoveNext())
            {
                KeyValuePair<ResType, long> info = enumerator.Current;
                count += info.Value;
            }
            return count;
        }

        // 修理对应Hp值 所需要的资源
        public long GetRepairCostRes(int hp, ResType resType)
        {
            return Config.GetRepairCostDic(Lv, hp, TownTileDataType)[resType];
        }

        public virtual int GetAttrValue(int _lv, MapBuildingAttributeType _type)
        {
            // Virtual, so subclasses can source attributes elsewhere. The base version reads the
            // config keyed by the parent town's tile type.
            return Config.GetTownBuildingAttr(_lv, _type, TownTileDataType);
        }

        // 当前等级建筑的影响区域大小
        public int CurAreaSize
        {
            get { return GetAttrValue(Lv, MapBuildingAttributeType.Area); }
        }

        public List<int> GetCurrAreaPointList
        {
            get
            {
                // Area tiles are cached per level, keyed only by Lv, so a level change computes
                // its area once around the building's u and v.
                if (!AreaPointDic.ContainsKey(Lv))
                {
                    List<int> areaPoints = MapUtils.GetMapInfoAreaPosList(u, v, this.CurAreaSize);
                    AreaPointDic.Add(Lv, areaPoints);
                }
                return AreaPointDic[Lv];
            }
        }

        Dictionary<int, Dictionary<int, MapBuildingTileAreaType>> areaTypeDic = new Dictionary<int, Dictionary<int, MapBuildingTileAreaType>>();

        // 获取建筑影响区域的类型列表
        public Dictionary<int, MapBuildingTileAreaType> GetCurrareaTypeDic
        {
            get
            {
                if (!areaTypeDic.ContainsKey(Lv))
                {
                    // Built from the per-level area point list and cached by the same level key,
                    // so both caches stay aligned.
                    Dictionary<int, MapBuildingTileAreaType> dic = MapUtils.GetMapBuildingAreaTypeList(GetCurrAreaPointList);
                    areaTypeDic.Add(Lv, dic);
                }
                return areaTypeDic[Lv];
            }
        }
        // 判断对应的二维坐标点是否在建筑的影响区域中
        public bool IsInCurrEffectArea(int u, int v)
        {
            // The u and v parameters shadow the building's own fields. The point is packed with
            // UVToInt and searched linearly in the current area list.
            return GetCurrAreaPointList.Exists(_value => _value.Equals(MapUtils.UVToInt(u, v)));
        }

        // 获取该建筑的效果类型
        public MapBuildingEffectType BuildingEffectType
        {
            get
            {
                return (MapBuildingEffectType)Config.effect;
            }
        }
        // 记录该建筑占领放弃的上一个位置
        public int GiveupPlayerPosition { get; set; }

        public override List<PlayerMapFunc> GetTileFuncList(int _u, int _v)
        {
            // For the player's own society: garrison is always offered, upgrade only above level 0
            // and when not upgrading, and recall when a defense garrison is present. Destroy
            // requires a position value at or below Vice_President7 and no ongoing destruction.
            // Other buildings get only the attack entry.
            List<PlayerMapFunc> list = new List<PlayerMapFunc>();
            // The key is built from the queried tile, not this building's own position, and is
            // used for the garrison lookup.
            string tempInfo = MapUtils.UVToStr(_u, _v);
            if (this.IsMySociatyData)
            {
                // The projected state is read once so that every menu check below uses the same
                // snapshot.
                MapBuildingState BuildingState = GetCurBuildingState();
                if (Lv == 0)
                {
                    list.Add(PlayerMapFunc.ZhuFang_DiTuJianZhu);
                }
                else
                {
                    list.Add(PlayerMapFunc.ZhuFang_DiTuJianZhu);
                    if (BuildingState != MapBuildingState.Upgrading)
                    {
                        list.Add(PlayerMapFunc.Shengji_DiTuJianZhu);
                    }
                }
                if (MapFuncMenuManage.Inst.IsAarrisonDispatched(tempInfo, FormationState.MapBuidingDefense))
                {
                    list.Add(PlayerMapFunc.ZhaoHui_DiTuJianZhu);
                }

                if (SociatySystemModel.Inst.MySelf.Position <= SociatyPositionType.Vice_President7)
                {
                    if (this.BuildingServceState != MapBuildingState.Destorying)
                    {
                        list.Add(PlayerMapFunc.CuiHui_DiTuJianZhu);

                        if (this.BuildingEffectType == MapBuildingEffectType.SocArmament)
                        {
                            switch (BuildingState)
                            {
                                case MapBuildingState.Idle:
                                case MapBuildingState.Destroyed:
                                case MapBuildingState.Upgrading:
                                    // For a SocArmament building, the effect entry appears only
                                    // when the building is Idle, Destroyed or Upgrading.
                                    list.Add(PlayerMapFunc.JiFei_RoleCity);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            else
            {
                list.Add(PlayerMapFunc.JingGong_DiTuJianZhu);
            }
            return list;
        }

        public override bool UseMapTileFunction(MapTileView mapView, PlayerMapFunc type, params object[] args)
        {
            var menuManage = MapFuncMenuManage.Inst;
            switch (type)
            {
                case PlayerMapFunc.ZhuFang_DiTuJianZhu:
                case PlayerMapFunc.JingGong_DiTuJianZhu:
                    // Both garrison and attack need membership in a society. Without one, a tip is
                    // shown and false is returned.
                    if (!SociatySystemModel.Inst.HasSociaty())
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Map_City_Tip1"), 0.5f, 0);
                        return false;
                    }
                    {
                        // The attack checks run only when there is a parent town. They check, in
                        // order, whether the main city can be attacked, town protection, the
                        // society level required by the town config, and that the building still
                        // has HP.
                        if (type != PlayerMapFunc.ZhuFang_DiTuJianZhu && this.ParenTileTownData != null)
                        {
                            if (!MapTownModel.Instance.CanAtkMainCity(this.ParenTileTownData, true))
                            {
                                return false;
                            }
                            if (this.ParenTileTownData.IsProtect())
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.get("Map_Army_Tip2"), 0.5f, 0);
                                return false;
                            }

                            int groupLv = this.ParenTileTownData.Config.atkArmyGroupLv;
                            if (SociatySystemModel.Inst.MySociatyData.Level < groupLv)
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.get("Map_City_Tip2", groupLv), 0.5f, 0);
                                return false;
                            }

                            if (this.GetCurrentHP() <= 0)
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_47"), 0.5f, 0);
                                return false;
                            }
                        }
                    }

                    // Runs after a formation is picked. It checks the formation's state, asks
                    // about giving up protection when attacking while protected, and then sends
                    // ArmyToMapBuilding with this tile's position and an attack flag. On reply it
                    // closes formation selection, drops protection if attacking, and marks the
                    // formation as marching.
                    var _cb = new CallBack<int>((formationIndex) =>
                    {
                        var formation = FormationManager.Instance.FormationDic[formationIndex];
                        menuManage.ForamtionStateCheck(formation, type, () =>
                        {
                            menuManage.CheckMineProtect(() => type == PlayerMapFunc.JingGong_DiTuJianZhu && PlayerModel.Inst.CheckIsProtectedState(), () =>
                            {
                                GameNetBase.getNet<MapNet>().ArmyToMapBuilding(formationIndex, this.GetPosInt.ToString(), type == PlayerMapFunc.JingGong_DiTuJianZhu, (msg) =>
                                {
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                                    if (type == PlayerMapFunc.JingGong_DiTuJianZhu)
                                    {
                                        PlayerModel.Inst.QuiteProtectedState();
                                    }
                                    FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
                                });
                            });
                        });
                    });
                    // If the owning society is an ally, a confirmation dialog is shown first, and
                    // the formation window opens only from its confirm callback.
                    if (SociatyAllyModel.Instance.IsMember(SocUid))
                    {
                        CallBack<object[]> _confirmCb = (confirmArgs) =>
                          {
                              ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Async,
                                FormationShowViewType.SelectFormationWindow,
                                OpenSelectFormationType.GoToBattle, _cb, this,mapView);
                          };
                        PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Army_Tip26"), Lang.get("Common_Title"), String.Empty,_confirmCb);
                    }
                    else
                    {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Async,
                             FormationShowViewType.SelectFormationWindow,
                             OpenSelectFormationType.GoToBattle, _cb, this,mapView);
                    }
                    break;
                case PlayerMapFunc.Shengji_DiTuJianZhu:
                case PlayerMapFunc.Rebuild_MapBuilding:
                case PlayerMapFunc.Repair_MapBuilding:
                    // Upgrade, rebuild and repair share one view, which is blocked with a tip
                    // while a repair is in progress.
                    if (GetCurBuildingState() == MapBuildingState.Repairing)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("MapBuildingRepairViewdes1"), 0.5f, 0);
                    }
                    else
                    {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapBuildingUpgradeView, ELoadType.Async, this);
                    }
                    break;
                case PlayerMapFunc.CuiHui_DiTuJianZhu:
                    MapBuildingModel.Instance.DestroyMapBuilding(this);
                    break;
                case PlayerMapFunc.QuXiaoCuiHui_DiTuJianZhu:
                    MapBuildingModel.Instance.CancelDestroyMapBuilding(this);
                    break;
                case PlayerMapFunc.ZhaoHui_DiTuJianZhu:
                    List<int> armysid = new List<int>();
                    List<MapArmyData> marchData = new List<MapArmyData>();
                    // Gathers the sids of the player's own armies defending this position, so the
                    // recall view lists only those.
                    marchData = MapFuncMenuManage.Inst.GetMineArmyData(GetPosInt.ToString(),FormationState.MapBuidingDefense);
                    {
                        for (int i = 0; i < marchData.Count; i++)
                        {
                            armysid.Add(marchData[i].armySid);
                        }
          
                    }
                    FormationRecallModel.Instance.ShowRecallView(armysid, new CallBack<int>(MapBuildingModel.Instance.MapBuildingArmyRecall), MapModel.Instance.GetHelpDefence_Desc1, MapModel.Instance.GetHelpDefence_Desc2);
                    break;
                case PlayerMapFunc.JiFei_RoleCity:
                    // The effect is limited first by its use count at the current level, then by a
                    // cooldown. For example, last use at 1000, a CD of 300 and now 1200 give dt
                    // 100, so it is refused.
                    int effectTimes = GetAttrValue(Lv, MapBuildingAttributeType.Times);
                    if (this.currEffectUseTimes >= effectTimes)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_25"), 0.5f, 0);
                        return false;
                    }
                    int effectCd = GetAttrValue(Lv, MapBuildingAttributeType.CD);
                    int nextUseTime = this.lastEffectUseTime + effectCd;
                    int dt = nextUseTime - TimeKit.GetSecondTime();
                    if (dt > 0)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_24"), 0.5f, 0);
                        return false ;
                    }
                    MapBuildingModel.Instance.EnterSocArmamentAtk(this);
                    MapFuncMenuManage.Inst.HideFuncMenu(needResetLast: true);
                    break;
                default:
                    break;
            }
            // Returns true for handled and unknown actions alike. False comes only from a failed
            // validation above.
            return true;
        }
        public override bool IsMySociatyData
        {
            get
            {
                // Without a society, no building counts as the player's own. Otherwise the owner
                // ids are compared by value.
                if (!SociatySystemModel.Inst.HasSociaty())
                {
                    return false;
                }
                else
                {
                    return this.SocUid == SociatySystemModel.Inst.GetMySociatyUid();
                }
            }
        }
    }
}
