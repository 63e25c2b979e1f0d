/*
 * Holds one player formation: sixteen hero slots plus one extra slot at index 16 that is tied to
 * the dragon id, the heroes placed in those slots, their soldier counts and a client-side
 * FormationState. Server arrays fill the slots through the Handler methods. Editing goes through
 * AddRole and RemoveRole, which also move soldiers between heroes and the drill ground's idle
 * pool. The CanGoOut checks and the speed, load and fighting sums all read this shared state, and
 * map details come from the formation's entry in the message queue.
 */
using System;
using System.Collections.Generic;
using HonorCore.Net.Erl;
using HonorCore;
using UnityEngine;
using DG.Tweening;
using HonorCore.Config;
using Object = UnityEngine.Object;
using System.Linq;
using HonorFore.App;

namespace GameLib
{
    public partial class FormationData
    {
        /// <summary>
        /// Number of hero slots. PositionDataArray is one longer, and IsPositionLocked and
        /// GetToBallteByIndex treat that extra last index as the dragon slot.
        /// </summary>
        public static int formationHeroMaxCount = 16;
        public static int nearIndex = 8;
        /// <summary>
        /// Shared by all instances, and filled from config only the first time formationDataTip
        /// finds it empty.
        /// </summary>
        private static List<FormationBattleTipConfig> _tipConfigList = new List<FormationBattleTipConfig>();
        /// <summary>
        /// Index into _tipConfigList, picked once at random and then reused by every instance; -1
        /// means no index has been picked yet.
        /// </summary>
        public static int tipIndex = -1;

        public long id;
        private int _transportSolderNum;
        private long molongID;
        private bool mIsAutoSupply;
        private ShowFormationType _type;
        public long mGroupID = 1L;
        private FormationState m_currentState = FormationState.NotEdited;
        private List<RoleData> m_roleDataList = new List<RoleData>();
        /// <summary>
        /// Slot states used throughout: -1 means locked because the player's level is below the
        /// config's PositionLv for that slot, 0 means open and empty, and 1 means occupied by
        /// roleData. A constructor creates every slot before use.
        /// </summary>
        public PositionData[] PositionDataArray = new PositionData[formationHeroMaxCount + 1];

        public static List<FormationBattleTipConfig> TipConfigList
        {
            get
            {
                return _tipConfigList;
            }
        }

        /// <summary>阵型界面提示语：优先提示下一个可增加出战武将数的等级，否则随机取一条配置提示</summary>
        public string formationDataTip
        {
            get
            {
                UserConfig nextConfig;
                // The comparer ranks configs with a higher battleRoleNumber first. When a next
                // config is reported, the tip names its id and battle role count instead of giving
                // a random tip.
                if (PlayerModel.Inst.GetNextUserLvConfigProperty(PlayerModel.Inst.Lv, (UserConfig a, UserConfig b) =>
                {
                    return a.battleRoleNumber >= b.battleRoleNumber ? -1 : 1;
                }, out nextConfig))
                {
                    return Lang.get("Formation_Tip20", nextConfig.id, nextConfig.battleRoleNumber);
                }
                // Loaded on first use only; the list is static, so later calls and other instances
                // skip this step.
                if (_tipConfigList.Count == 0)
                {
                    ConfigManager.Instance.GetConfigDic<FormationBattleTipConfig>(_tipConfigList);
                }
                if (tipIndex == -1)
                {
                    // Random.Range with int bounds excludes the upper bound, so with 5 tips the
                    // index is 0 to 4. It then stays fixed until something resets tipIndex to -1.
                    tipIndex = UnityEngine.Random.Range(0, _tipConfigList.Count);
                }
                return _tipConfigList[tipIndex].tipLabel;
            }
        }

        public int TransportSolderNum
        {
            get
            {
                MapArmyData armyData = ArmyData;
                // The stored count is reported only while the queued army is departing on a
                // transport or coming back from one. In any other state, or with no queue entry,
                // the result is 0 even if a number was stored.
                if (armyData != null && (armyData.ServerState == FormationServerState.TransPortDepart || armyData.ServerState == FormationServerState.TransPortBack))
                {
                    return _transportSolderNum;
                }
                return 0;
            }
            set
            {
                _transportSolderNum = value;
            }
        }

        public long mMagicDragonID
        {
            get
            {
                return molongID;
            }
            set
            {
                molongID = value;
            }
        }

        public bool IsAutoSupply
        {
            get
            {
                return mIsAutoSupply;
            }
            set
            {
                mIsAutoSupply = value;
            }
        }

        public FormationState CurrentState
        {
            get
            {
                return m_currentState;
            }
        }

        public ShowFormationType FormationType
        {
            get
            {
                return _type;
            }
        }

        /// <summary>回城途中的伤兵总数</summary>
        public int WoundedSoldierCount
        {
            get
            {
                // Wounded soldiers count only while the army is marching back; in every other
                // state this is 0, whatever each role's CurrentInjureSoldierCount is.
                if (m_currentState != FormationState.March_GoBack)
                {
                    return 0;
                }
                int woundedCount = 0;
                for (int i = 0; i < m_roleDataList.Count; i++)
                {
                    woundedCount += m_roleDataList[i].CurrentInjureSoldierCount;
                }
                return woundedCount;
            }
        }

        public MapArmyData ArmyData
        {
            get
            {
                // Looks up this formation's queue entry by id. The as-cast gives null when the
                // entry holds something other than MapArmyData.
                MSGQueueItemData item = MSGQuequeManager.Inst.GetMSGQueue(id, MSGQueueType.Formation);
                if (item == null)
                {
                    return null;
                }
                return item.Arg as MapArmyData;
            }
        }

        /// <summary>后端格式数据下行处理（一对接区分不同阵型类型），所以根据阵型类型来解析下行阵型数据.</summary>
        public void HandlerFormationSoldierAndWeapon(ErlArray array)
        {
            // Each entry is an ErlArray whose first two values are the role uid and its soldier
            // count; the entry's position in the array is its slot index.
            if (array == null || array.Value.Length == 0)
            {
                return;
            }

            // The role list is rebuilt from scratch, but only slots present in the array are
            // rewritten; slots past its length keep their old PositionData.
            m_roleDataList.Clear();
            for (int i = 0; i < array.Value.Length; i++)
            {  
                //武将为[Uid，带兵，带枪]
                ErlArray roleInfo = array.Value[i] as ErlArray;
                
                long uid = StringUtils.Str2Long(roleInfo.Value[0].GetValueString());
                int soldeirerCount = StringUtils.Str2Int(roleInfo.Value[1].GetValueString());

                //[0,0,0]为无人
                if (uid.Equals(0) && soldeirerCount.Equals(0))
                {
                    // Example: with the player at level 10 and PositionLv[i] of 15, the empty slot
                    // becomes -1 (locked); at level 15 or above it becomes 0.
                    FormationConfig configData = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(id);
                    PositionDataArray[i] = new PositionData()
                    {
                        State = PlayerModel.Inst.Lv < configData.PositionLv[i] ? -1 : 0,
                        Index = i
                    };
                }
                else
                {
                    RoleData role = BagManager.Inst.GetRoleDataByUid(uid.ToString());
                    if (role == null)
                    {
                        HonorCore.Log.Warning("The role in formation is not exist, roleUid: "+uid + "   formationId :" + id);
                        // A uid missing from the bag is logged and skipped, so that slot keeps its
                        // previous PositionData.
                        continue;
                    }
                    role.CurrentSoldierCount = soldeirerCount;
                    // SLG formations record the formation id and slot on the role. Level
                    // formations set only the PVE flag and the PVE slot, so the two kinds of
                    // placement keep separate fields.
                    switch (_type)
                    {
                        case ShowFormationType.SlgFormation:
                            role.CurrentFormationIndex = id;
                            role.CurrentPositionIndex = i;
                            break;
                        case ShowFormationType.LevelFormation:
                            role.InPveFormation = true;
                            role.CurrentPvePositionIndex = i;
                            break;

                    }
                    PositionDataArray[i] =
                    new PositionData() { State = 1, roleData = role, Index = i }; ;

                    m_roleDataList.Add(role);
                }
            }
        }
        /// <summary>
        /// arr is indexed by each role's CurrentPositionIndex, so it needs one entry per slot, and
        /// the roles must already carry their SLG slot. A RefreshSoliderNum event is sent after all
        /// counts are written.
        /// </summary>
        public void HandlerWoundedSoldierAndWeapon(ErlArray arr, bool _IsLocal)
        {
            for (int i = 0; i < m_roleDataList.Count; i++)
            {
                ErlType lostValue = arr.Value[m_roleDataList[i].CurrentPositionIndex];
                int lostCount = StringUtils.Str2Int(lostValue.GetValueString());
                m_roleDataList[i].CurrentInjureSoldierCount = lostCount;
            }
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum);
        }

        /// <summary>
        /// Zeroes the wounded count on every role now in the list; roles removed earlier keep their
        /// count.
        /// </summary>
        public void ClearRoleWoundedSoldierNum()
        {
            for (int i = 0; i < m_roleDataList.Count; i++)
            {
                m_roleDataList[i].CurrentInjureSoldierCount = 0;
            }
        }

        /// <summary>
        /// get the role list in this furmation
        /// </summary>
        /// <returns></returns>
        public List<RoleData> GetRoleList()
        {
            // Returns the live list, not a copy, so callers that change it change this formation.
            return m_roleDataList;
        }

        /// <summary>
        /// add the spcefic role into the speview 
        /// </summary>
        /// <param name="positionIndex">put the role in which position</param>
        /// <param name="roleData">le role you want add</param>
        public void AddRole(int positionIndex, RoleData roleData)
        {
            // For SLG formations, a role already in a formation or a slot that is not open (locked
            // or occupied) is rejected without any message.
            if (_type == ShowFormationType.SlgFormation)
            {
                if (roleData.IsInFormation)
                {
                    return;//在别的队伍
                }
                //该位置没有解锁
                if (PositionDataArray[positionIndex].State != 0)
                {
                    return;
                }
            }
            // Every formation type must also be in an editable state.
            if (!CanEdite())
            {
                return;
            }
            m_roleDataList.Add(roleData);
            //把武将加到阵型中的时候，由于装备可能会影响攻防血速等属性，但这时装备还未发到前端，导致服务器给前端发索要装备穿戴情况消息，
            //会出现正确后把阵型界面显示的武将属性刷错了，但实际角色模型属性未刷成正确表现
            roleData.OnUpdateProp(RoleData.PropModelType.All, true);
            PositionDataArray[positionIndex].roleData = roleData;
            PositionDataArray[positionIndex].State = 1;
            switch (_type)
            {
                case ShowFormationType.SlgFormation:
                    roleData.CurrentFormationIndex = this.id;
                    roleData.CurrentPositionIndex = positionIndex;
                    //达成优化的目是只看到血量变化，实际操作是预先决定带兵量
                    int maxSoldierCount = roleData.MaxSoldierCount;
                    if (DrillGroundModel.Inst.Data.IdleSoldierCount >= maxSoldierCount)
                    {
                        roleData.CurrentSoldierCount = maxSoldierCount;
                    }
                    else
                    {
                        roleData.CurrentSoldierCount = DrillGroundModel.Inst.Data.IdleSoldierCount;
                    }
                    DrillGroundModel.Inst.Data.UseIdleSoldierForFormation(roleData.CurrentSoldierCount);
                    break;
                case ShowFormationType.LevelFormation:
                    roleData.InPveFormation = true;
                    roleData.CurrentPvePositionIndex = positionIndex;
                    break;
            }

            //两个枚举不一样
            if (m_currentState != FormationState.Garrison)
            {
                // Adding a role marks the formation Idle, unless it is garrisoned, in which case
                // it keeps its state.
                m_currentState = FormationState.Idle;
            }
        }
        public void RemoveRole(int positionIndex, bool bNeedCheckGarrisonState = true)
        {
            // If the slot holds no role, the clean-up is skipped, but the state checks below still
            // run.
            RoleData roleData = PositionDataArray[positionIndex].roleData;
            if (roleData != null)
            {
                m_roleDataList.Remove(roleData);
                switch (_type)
                {
                    case ShowFormationType.SlgFormation:
                        roleData.CurrentPositionIndex = -1;
                        // Passing a negative count returns the role's soldiers to the idle pool,
                        // which undoes the deduction made in AddRole.
                        DrillGroundModel.Inst.Data.UseIdleSoldierForFormation(-1 * roleData.CurrentSoldierCount);
                        roleData.CurrentSoldierCount = 0;
                        roleData.CurrentFormationIndex = 0;
                        break;
                    case ShowFormationType.LevelFormation:
                        roleData.InPveFormation = false;
                        roleData.CurrentPvePositionIndex = -1;
                        break;
                }
                PositionDataArray[positionIndex].State = 0;
                PositionDataArray[positionIndex].roleData = null;
            }

            // The state resets to NotEdited only when the last role is gone, a dragon id is still
            // set, and the caller asked for state checks.
            if ((m_roleDataList.Count.Equals(0) && mMagicDragonID != 0) && bNeedCheckGarrisonState)
            {
                m_currentState = FormationState.NotEdited;
            }

            // A garrisoned formation re-derives its state from its remaining soldiers, which can
            // drop it to Idle or NotEdited.
            if (m_currentState == FormationState.Garrison && bNeedCheckGarrisonState)
            {
                UpdateStateBySoldier();
            }
        }
        /// <summary>移除魔龙</summary>
        public void RemoveMagicDragon(bool bNeedCheckGarrisonState = true)
        {
            if (mMagicDragonID != 0)
            {
                // The dragon's own state is set to 0 in MagicDragonModel before the id is cleared.
                MagicDragonModel.Instance.SetMagicDragonState(mMagicDragonID, 0);
                mMagicDragonID = 0;
            }

            if ((m_roleDataList.Count.Equals(0) && mMagicDragonID != 0) && bNeedCheckGarrisonState)
            {
                m_currentState = FormationState.NotEdited;
            }

            // Same garrison re-check as in RemoveRole.
            if (m_currentState == FormationState.Garrison && bNeedCheckGarrisonState)
            {
                UpdateStateBySoldier();
            }
        }

        /// <summary>
        /// get the spcefic role at an index 
        /// </summary>
        public RoleData GetRole(int positionIndex)
        {
            return PositionDataArray[positionIndex].roleData;
        }

        /// <summary>取部队运载量</summary>
        public int GetBearLoad()
        {
            int bearLoad;
            // Outside the city, an army that is collecting, or whose end type is role_show,
            // reports the server's bear value directly.
            if (IsOutsideCity())
            {
                MSGQueueItemData item = MSGQuequeManager.Inst.GetMSGQueue(id, MSGQueueType.Formation);
                if (item != null)
                {
                    if (item.Arg is MapArmyData)
                    {
                        MapArmyData mapArmyData = item.Arg as MapArmyData;
                        if (mapArmyData != null && (mapArmyData.State == FormationState.Collect 
                               || mapArmyData.endPosype == MapInfoType.role_show))
                        {
                            bearLoad = mapArmyData.bear;
                            return bearLoad;
                        }
                    }
                }

            }
            // Otherwise the load is the sum of each role's BearLoad, adjusted by the
            // SociatyArmy_Freeweight attribute and truncated to int. Example: roles with 100 and
            // 150 give 250 before the adjustment.
            bearLoad = 0;
            List<RoleData> roleList = GetRoleList();
            for (var i = 0; i < roleList.Count; i++)
            {
                bearLoad += roleList[i].BearLoad;
            }
            return (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(bearLoad, AddAttrType.SociatyArmy_Freeweight);
        }

        public bool IsOutsideCity()
        {
            // Any state other than Idle, Garrison, end or NotEdited counts as being outside the
            // city.
            return CurrentState != FormationState.Idle && CurrentState != FormationState.Garrison &&
                    CurrentState != FormationState.end && CurrentState != FormationState.NotEdited;
        }

        public RoleData GetRole(string roleUid)
        {
            // Scans every slot including the last, so every PositionDataArray entry must be
            // non-null.
            for (int i = 0; i < PositionDataArray.Length; i++)
            {
                if (PositionDataArray[i].roleData != null && PositionDataArray[i].roleData.uid == roleUid)
                {
                    return PositionDataArray[i].roleData;
                }
            }
            return null;
        }


        #region can or not do somthing  

        public bool CanEdite()
        {
            if (m_currentState == FormationState.HelpDefense)
            {
                return false;
            }

            // Only Idle and NotEdited allow editing, so marching, collecting and defending states
            // are read-only.
            return CurrentState == FormationState.Idle || CurrentState == FormationState.NotEdited;
        }

        /// <summary>check that can fight or not</summary>
        public bool CanGoOutToBattle(bool needNotice = false)
        {
            // The checks run in a fixed order, and the first failure decides the message: dragon,
            // then transport, then an empty formation, then any role with zero soldiers.
            bool ret = true;

            if (mMagicDragonID == 0)
            {
                if (needNotice)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("FormationData_3"), 0.5f);
                }
                return false;
            }
			//运输不能出战！！
			if (m_currentState == FormationState.TransPort&& WarHallModel.Inst.SelectNum <= 0)
			{
                PopViewManager.Instance.ShowFloatView(Lang.get("FormationData_8"), 0.5f);
				return false;
			}			
			// An empty formation sets ret to false without returning; the loop then has nothing to
			// check, and false is returned.
			if (m_roleDataList.Count.Equals(0))
            {
                if (needNotice)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("FormationData_2"), 0.5f);
                }
                ret = false;
            }

            for (int i = 0; i < m_roleDataList.Count; i++)
            {
                if (m_roleDataList[i].CurrentSoldierCount.Equals(0))
                {
                    ret = false;
                    if (needNotice)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("FormationData_1"), 0.5f);
                    }
                    return ret;
                }
            }

            return ret;
        }

        /// <summary>check garrison</summary>
        public bool CanGoOutToGarrison(bool needNotice = false)
        {
            // Same checks as for battle, with garrison messages and without the transport rule.
            bool ret = true;

            if (mMagicDragonID == 0)
            {
                if (needNotice)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("FormationData_7"), 0.5f);
                }
                return false;
            }

            if (m_roleDataList.Count.Equals(0))
            {
                if (needNotice)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("FormationData_6"), 0.5f);
                }
                ret = false;
            }

            for (int i = 0; i < m_roleDataList.Count; i++)
            {
                if (m_roleDataList[i].CurrentSoldierCount.Equals(0))
                {
                    ret = false;
                    if (needNotice)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("FormationData_5"), 0.5f);
                    }
                    return ret;
                }
            }
            return ret;
        }

        public bool CanGoOutToLevel(bool needNotice = false)
        {
            // Level formations need only a dragon and at least one role; soldier counts are not
            // checked.
            bool ret = true;

            if (mMagicDragonID == 0)
            {
                if (needNotice)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("FormationData_3"), 0.5f);
                }
                return false;
            }
            if (m_roleDataList.Count.Equals(0))
            {
                if (needNotice)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("FormationData_2"), 0.5f);
                }
                ret = false;
            }
            return ret;
        }

        #endregion

        public bool IsLocked()
        {
            // An SLG formation with no config counts as unlocked. Level formations always count as
            // locked, and any other type as unlocked.
            switch (_type)
            {
                case ShowFormationType.SlgFormation:
                    FormationConfig configData = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(id);
                    if (configData != null)
                    {
                        return !configData.IsFormationUnlock();
                    }
                    break;
                case ShowFormationType.LevelFormation:
                    return true;
            }

            return false;
        }
        public bool IsPositionLocked(int index)
        {
            // The dragon slot at index formationHeroMaxCount is never locked.
            if (index == formationHeroMaxCount) return false;
            return PositionDataArray[index].State == -1;
        }
        public bool FormationPosInFull()
        {
            bool flag = false;
            FormationConfig configData = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(id);
            int count = 0;

            // Counts occupied slots among the 16 hero slots whose level requirement is met; the
            // formation is full once that count reaches maxInFormationCount. Example: with a
            // battle role number of 5, five occupied unlocked slots give true.
            for (int i = 0; i < formationHeroMaxCount; i++)
            {
                if (PlayerModel.Inst.Lv >= configData.PositionLv[i] && (PositionDataArray[i].State == 1))
                {
                    count++;
                }
                if (count >= maxInFormationCount)
                {
                    flag = true;
                }
            }
            return flag;
        }

        public int GetFighting()
        {
            int fighthing = 0;
            for (int i = 0; i < m_roleDataList.Count; i++)
            {
                fighthing += m_roleDataList[i].FormationFighting;
            }
            // The dragon's Fight is added only when MagicDragonModel has a base entry for it.
            if (mMagicDragonID != 0 && MagicDragonModel.Instance.BaseDatas.ContainsKey(mMagicDragonID))
            {
                fighthing += MagicDragonModel.Instance.BaseDatas[mMagicDragonID].Fight;
            }
            return fighthing;
        }
        public int GetMaxSoilderCount()
        {
            int maxSoilderCount = 0;
            for (int i = 0; i < m_roleDataList.Count; i++)
            {
                maxSoilderCount += m_roleDataList[i].MaxSoldierCount;
            }
            return maxSoilderCount;
        }

        public int GetCurrentSoilderCount()
        {
            // Excludes wounded soldiers.
            return GetSoldierInFormation();
        }
        /// <summary>check soldier full or not</summary>
        public bool IsFullSoldier()
        {
            // An empty formation counts as full.
            bool flag = true;
            for (int i = 0; i < m_roleDataList.Count; i++)
            {
                if (m_roleDataList[i].CurrentSoldierCount < m_roleDataList[i].MaxSoldierCount)
                {
                    flag = false;
                    break;
                }
            }
            return flag;
        }
        public bool IsNecessaryAllocateSoldier()
        {
            // With no idle soldiers there is nothing to allocate, whatever the roles still need.
            if (DrillGroundModel.Inst.Data.IdleSoldierCount.Equals(0))
            {
                return false;
            }
            bool flag = false;
            for (int i = 0; i < m_roleDataList.Count; i++)
            {
                if (m_roleDataList[i].CurrentSoldierCount < m_roleDataList[i].MaxSoldierCount)
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }
        public Dictionary<long, RoleSoldierInfo> NowSoldierInfoDic()
        {
            Dictionary<long, RoleSoldierInfo> dic = new Dictionary<long, RoleSoldierInfo>();
            List<RoleData> list = GetRoleList();
            for (int i = 0; i < list.Count; i++)
            {
                // Keyed by role sid; Dictionary.Add throws if two roles share a sid.
                dic.Add(list[i].sid, new RoleSoldierInfo(list[i].sid, list[i].CurrentSoldierCount, list[i].MaxSoldierCount));
            }
            return dic;
        }
        public Dictionary<long, RoleSoldierInfo> AutoAllocateSoldier(Dictionary<long, RoleSoldierInfo> dic)
        {
            m_roleDataList = m_roleDataList.OrderBy(v => v.CurrentPositionIndex).ToList();
            // Allocation follows the order of dic's values. The role list supplies the soldiers
            // already assigned, and those are added back to the idle pool before sharing out.
            int availableSolidier = DrillGroundModel.Inst.Data.IdleSoldierCount;  //可用空闲士兵数
            int alreadyAllocate = 0;
            int addCount = 0;
            Dictionary<long, RoleSoldierInfo> newAllocationOrder = new Dictionary<long, RoleSoldierInfo>();

            for (int i = 0; i < m_roleDataList.Count; i++)
            {
                alreadyAllocate += m_roleDataList[i].CurrentSoldierCount;
            }
            int now = dic.Values.Count;
            RoleSoldierInfo[] keyIds = new RoleSoldierInfo[now];
            dic.Values.CopyTo(keyIds, 0);

            availableSolidier += alreadyAllocate;
            // The first pass gives each role one soldier while the pool lasts, so that no role is
            // left empty.
            for (int i = 0; i < keyIds.Length; i++)
            {
                newAllocationOrder.Add(keyIds[i].sid, new RoleSoldierInfo(keyIds[i].sid, 0, keyIds[i].maxCount));
                if (availableSolidier > 0)
                {
                    newAllocationOrder[keyIds[i].sid].count++;
                    availableSolidier--;
                }
            }

            // The second pass tops up each role to its maxCount in turn until the pool runs out.
            // Example: 5 idle plus 3 assigned gives 8; three roles with a max of 4 get 1 each (5
            // left), then +3, +2 and +0, ending at 4, 3 and 1.
            for (int i = 0; i < keyIds.Length; i++)
            {
                if ((newAllocationOrder[keyIds[i].sid].maxCount - newAllocationOrder[keyIds[i].sid].count) <= availableSolidier)
                {
                    addCount = newAllocationOrder[keyIds[i].sid].maxCount - newAllocationOrder[keyIds[i].sid].count;
                }
                else
                {
                    addCount = availableSolidier;
                }

                availableSolidier -= addCount;
                availableSolidier = availableSolidier<0? 0: availableSolidier;
                newAllocationOrder[keyIds[i].sid].count += addCount;
            }

            return newAllocationOrder;
        }

        /// <summary>
        /// 返回阵型的配置文件
        /// </summary>
        /// <returns></returns>
        public FormationConfig GetConfig()
        {
            return ConfigManager.Instance.GetConfigFromDic<FormationConfig>(this.id);
        }



        public void UpdateState(FormationState state)
        {
            // Setting the current state again sends no events.
            if (m_currentState == state)
            {
                return;
            }
            m_currentState = state;
            // Listeners receive the formation id, and the task model is asked to refresh.
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate, id);
            AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
        }
        public bool CheckEnableOpeartion()
        {
            // True means the player can still add something here. It is false when the formation
            // is locked, not editable, or full with a dragon already assigned.
            if (IsLocked())
            {
                return false;
            }
            if (!CanEdite())
            {
                return false;
            }
            if (m_roleDataList.Count == maxInFormationCount && mMagicDragonID > 0)
            {
                return false;
            }
            // Any open slot is enough, as long as the bag holds more roles than all formations use
            // together.
            for (int i = 0; i < PositionDataArray.Length; i++)
            {
                if (PositionDataArray[i].State == 0 && BagManager.Inst.GetAllRoleCount() > FormationManager.Instance.GetAllRoleCountInFormation())
                {
                    return true;
                }
            }
            // Otherwise, an idle dragon can still be assigned if this formation has none.
            if (MagicDragonModel.Instance.LeisureMagicDragon && mMagicDragonID == 0)
            {
                return true;
            }
            return false;
        }

        public bool HasArmyNotAssignSoilder()
        {
            List<RoleData> list = GetRoleList();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].CurrentSoldierCount <= 0)
                {
                    return true;
                }
            }
            return false;
        }

        public int GetSoldierInFormation(bool calcWoundedSoldier =false)
        {
            int soldeirerCount = 0;
            for (int i = 0; i < m_roleDataList.Count; i++)
            {
                soldeirerCount += m_roleDataList[i].CurrentSoldierCount;
            }
            // Wounded soldiers are added only on request, and WoundedSoldierCount is nonzero only
            // while marching back.
            if (calcWoundedSoldier)
            {
                soldeirerCount += WoundedSoldierCount;
            }
            return soldeirerCount;
        }

        public void UpdateStateBySoldier()
        {
            List<RoleData> list = GetRoleList();
            // A garrison with no soldiers left falls back to Idle if roles remain, or to NotEdited
            // if it is empty. The event here carries no formation id, unlike the one in
            // UpdateState.
            if (GetSoldierInFormation() == 0 && m_currentState == FormationState.Garrison)
            {
                if (list.Count > 0)
                {
                    m_currentState = FormationState.Idle;
                }
                else
                {
                    m_currentState = FormationState.NotEdited;
                }
                Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate);
                AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
            }
        }
        /// <summary>武将的兵数改变</summary>
        public void UpdateRoleSoilderAndWeapon(string roleUid, int soilderNum)
        {
            // Sets the soldier count of the role in this formation with that uid; a uid that is
            // not found is logged and ignored. UpdateRoleSoilderNum below does the same.
            RoleData tmpRole = GetRole(roleUid);
            if (tmpRole != null)
            {
                tmpRole.CurrentSoldierCount = soilderNum;
            }
            else
            {
                HonorCore.Log.Warning("The role is not exist in the formation, roleUid: " + roleUid + "   formationId " + id);
            }
        }

        public void UpdateRoleSoilderNum(string roleUid, int soilderNum)
        {
            RoleData tmpRole = GetRole(roleUid);
            if (tmpRole != null)
            {
                tmpRole.CurrentSoldierCount = soilderNum;
            }
            else
            {
                HonorCore.Log.Warning("The role is not exist in the formation, roleUid: " + roleUid + "   formationId " + id);
            }
        }

        private double _GetNowBaseSpeed()
        {
            // The base speed is a global definition string parsed as an int.
            return StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.FormationBaseSpeed));
        }

        public double GetNowSpeed(MapInfoType type, bool isPve = false)
        {
            //兵速属性
            List<AddAttrType> attrTypes = new List<AddAttrType>();
            // PveFormationSpeed lists map types joined by '+'. A target type in that list forces
            // PVE speed even if isPve was false. Example: "3+7" with type 7 selects the PVE
            // attributes.
            string str = GameUtils.GetGlobalDef(GlobalDef.PveFormationSpeed);
            string[] arrStr = str.Split('+');
            int mapType = (int)type;
            for (int i = 0; i < arrStr.Length; i++)
            {
                int tempMoveType = StringUtils.ToInt(arrStr[i]);
                if (mapType == tempMoveType)
                {
                    isPve = true;
                }
            }
            if (isPve)
            {
                attrTypes.Add(AddAttrType.ArmyAttr_Speed);
                attrTypes.Add(AddAttrType.SociatyArmy_Pve_MoveSpeed);
            }
            else
            {
                attrTypes.Add(AddAttrType.ArmyAttr_Speed);
                attrTypes.Add(AddAttrType.SociatyArmy_Pvp_MoveSpeed);
            }

            // The base speed is adjusted by the general speed attribute plus either the PVE or the
            // PVP move speed attribute.
            double speed = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(_GetNowBaseSpeed(), attrTypes);

            return speed;
        }

        public void CheckAndUpdateNotEdited()
        {
            // Locked formations are left as they are. An unlocked one with no roles becomes
            // NotEdited through UpdateState, which fires events only when the state changes.
            if (this.IsLocked())
            {
                return;
            }
            if (m_roleDataList == null || m_roleDataList.Count == 0)
            {
                UpdateState(FormationState.NotEdited);
            }
        }

        public static bool CheckFormationState(int armyid, FormationState formationState)
        {
            // Looks up the queue entry by army id and compares its map state; no entry gives
            // false.
            MSGQueueItemData queueItem = MSGQuequeManager.Inst.GetMSGQueue(armyid, MSGQueueType.Formation);
            if (queueItem == null)
            {
                return false;
            }
            MapArmyData armyData = (MapArmyData)queueItem.Arg;
            return armyData.State == formationState;
        }
    }

}
