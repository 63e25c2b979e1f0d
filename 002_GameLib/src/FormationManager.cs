/*
 * Keeps the player's own formations and friends' garrison teams in memory, and keeps them in step
 * with the server and the UI. Server arrays in Erlang term form are parsed into `FormationData`
 * and `OtherFormationData` objects. Local edits such as placing roles, swapping slots or setting a
 * dragon change those objects and then raise global events, so views and task tracking can
 * refresh. Garrison operations follow one pattern: a `Send*` method calls `FormationNet`, and its
 * success callback runs the matching `OnReceive*` method, which updates local state, shows a
 * floating tip and calls the caller's callback. Most lookups copy the dictionary values into an
 * array and scan it in dictionary enumeration order, returning the first match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HonorCore;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Config;
using HonorCore.Misc;
using HonorFore.App;
namespace GameLib
{
    /// <summary>
    /// Used as a shared singleton through `Instance`. Formation key 0 is treated as the PVE
    /// formation: setting or removing a dragon there refreshes PVE hero attributes, and keys from 1
    /// up refresh PVP attributes instead.
    /// </summary>
    public class FormationManager : ModelBase
    {
        public const string InfoErrorString = "garray_error";

        public int flightPower;
        public int MonsterPower;
        public MapTileMonsterData curChoosedata;

        /// <summary>
        /// 布阵信息存储
        /// </summary>
        private Dictionary<int, FormationData> m_FormationDic = new Dictionary<int, FormationData>();
        /// <summary>
        /// 他人布阵信息存储
        /// </summary>
        private List<OtherFormationData> m_FriendFormationList = new List<OtherFormationData>();
        /// <summary>
        /// Returns the live dictionary, not a copy. Callers that add or remove entries change what
        /// every lookup in this class sees.
        /// </summary>
        public Dictionary<int, FormationData> FormationDic
        {
            get
            {
                return m_FormationDic;
            }
        }
        /// <summary>
        /// Despite its name this is a list, and its order is the garrison team order. The 1-based
        /// team positions used by `GetFriendData(int)` and `GetGarrisonFriendArmy(int)` map to list
        /// index position - 1.
        /// </summary>
        public List<OtherFormationData> FriendFormationDic
        {
            get
            {
                return m_FriendFormationList;
            }
        }

        /// <summary>
        /// The constructor is public, but the methods here read state through `Instance` in several
        /// places, so a second instance would not be consulted by those paths.
        /// </summary>
        public static readonly FormationManager Instance = new FormationManager();
        
        public FormationManager()
            : base()
        {
        }

        /// <summary>
        /// 初始化布阵信息
        /// </summary>
        public void InitFormationData(ErlArray array)
        {
            // Rebuilds from scratch. Every configured formation slot first gets a default entry,
            // so a slot the server does not mention still exists. For example, with 5
            // `FormationConfig` rows and a server list holding ids 0 and 3, keys 0 to 4 exist, and
            // 0 and 3 hold the server data.
            m_FormationDic.Clear();
            int pveCount = ConfigManager.Instance.GetConfigCount<FormationConfig>();
            for (int i = 0; i < pveCount; i++)
            {
                AddFormationData(i, new FormationData(i));
            }
            // Each element of the array is one server formation. Its `id` becomes the dictionary
            // key and replaces the default entry for that slot.
            int count = array.Value.Length;
            for (int i = 0; i < count; i++)
            {
                FormationData data = new FormationData(array.Value[i] as ErlArray, ShowFormationType.SlgFormation, true, true);
                int index = (int)data.id;
                if (m_FormationDic.ContainsKey(index)) m_FormationDic.Remove(index);
                AddFormationData(index, data);
            }
            // Raised once, after all entries are in place, so listeners never see a half-filled
            // dictionary.
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate);
        }

        public void InitPveFormaitonData(ErlArray array)
        {
            int count = array.Value.Length;
            // Here the whole array is a single formation and is built as a `LevelFormation`. Only
            // the entry with the same id is replaced; other entries stay as they are, and no
            // update event is raised.
            FormationData data = new FormationData(array, ShowFormationType.LevelFormation, true, true);
            int index = (int)data.id;
            if (m_FormationDic.ContainsKey(index)) m_FormationDic.Remove(index);
            AddFormationData(index, data);
        }

        public void AddFormationData(int index, FormationData formationData)
        {
            // Uses the indexer, so an existing key is overwritten rather than throwing as
            // `Dictionary.Add` would.
            m_FormationDic[index] = formationData;
        }

        public void UpdateFormationDataForServer(int gid)
        {
            // Only asks the server to update the formation `gid`, with no callback. Local data is
            // not changed here; any change must come back through another message.
            GameNetBase.getNet<FormationNet>().UpdateGarray(gid, null);
        }

        //通过Sid 拿出其所在的布阵编号
        public int GetFormationIndexByRoleSid(long sid)
        {
            // Matches on `baseData.id` and returns the `id` of the first formation in enumeration
            // order that holds the role. Returns -1 when no formation holds it.
            int count = m_FormationDic.Count;
            FormationData[] ReferencePosition = new FormationData[count];
            m_FormationDic.Values.CopyTo(ReferencePosition, 0);

            for (int i = 0; i < count; i++)
            {
                if (ReferencePosition[i].GetRoleList().Exists(v => v.baseData.id.Equals(sid)))
                {
                    return (int)ReferencePosition[i].id;
                }
            }
            return -1;
        }

        public bool IsRoleInFormationWithSid(long sid)
        {
            // Same scan and match rule as `GetFormationIndexByRoleSid`, but it only reports
            // whether a match exists.
            bool b = false;
            int count = m_FormationDic.Count;
            FormationData[] ReferencePosition = new FormationData[count];
            m_FormationDic.Values.CopyTo(ReferencePosition, 0);

            for (int i = 0; i < count; i++)
            {
                if (ReferencePosition[i].GetRoleList().Exists(v => v.baseData.id.Equals(sid)))
                {
                    b = true;
                    return b;
                }
            }
            return b;
        }

        public bool IsRoleInFormationWithUid(string uid)
        {
            // The string uid is parsed to a long and handled by the overload below, which turns it
            // back into a string to compare with each role's `uid`.
            return IsRoleInFormationWithUid(StringUtils.Str2Long(uid));
        }

        public bool IsRoleInFormationWithUid(long uid)
        {
            bool b = false;
            int count = m_FormationDic.Count;
            FormationData[] ReferencePosition = new FormationData[count];
            m_FormationDic.Values.CopyTo(ReferencePosition, 0);

            for (int i = 0; i < count; i++)
            {
                // `uid.ToString()` is compared with the role's string `uid`, so the match depends
                // on both having the same textual form.
                if (ReferencePosition[i].GetRoleList().Exists(v => v.uid.Equals(uid.ToString())))
                {
                    b = true;
                    return b;
                }
            }
            return b;
        }

        public bool IsRoleInFormation(long sid,int formationIndex)
        {
            bool b = false;
            int count = m_FormationDic.Count;
            // Reads the dictionary through the indexer, so an unknown `formationIndex` throws
            // `KeyNotFoundException` instead of returning false.
            FormationData referencePosition = m_FormationDic[formationIndex];
            if (referencePosition.GetRoleList().Exists(v => v.baseData.id.Equals(sid)))
            {
                b = true;
                return b;
            }
            return b;
        }

        public bool IsRoleInSLGFormation(string uid)
        {
            bool b = false;
            int count = m_FormationDic.Count;
            FormationData[] ReferencePosition = new FormationData[count];
            m_FormationDic.Values.CopyTo(ReferencePosition, 0);

            // The loop starts at 1, so the first element of the copied value array is never
            // checked. Roles are matched by their string `uid`.
            for (int i = 1; i < count; i++)
            {
                if (ReferencePosition[i].GetRoleList().Exists(v => v.uid.Equals(uid)))
                {
                    b = true;
                    return b;
                }
            }
            return b;
        }

        public FormationData CheckRoleInFormation(string uid)
        {
            // Returns the first formation in enumeration order whose roles include `uid`, or null
            // when none does.
            FormationData data = null;

            int count = m_FormationDic.Count;
            FormationData[] ReferencePosition = new FormationData[count];
            m_FormationDic.Values.CopyTo(ReferencePosition, 0);

            for (int i = 0; i < count; i++)
            {
                if (ReferencePosition[i].GetRoleList().Exists(v => v.uid.Equals(uid)))
                {
                    data = ReferencePosition[i];
                    return data;
                }
            }
            return data;
        }

        public bool IsRoleInTheSameFormation(long sid,long targetSid)
        {
            bool b = false;
            int count = m_FormationDic.Count;
            FormationData[] ReferencePosition = new FormationData[count];
            m_FormationDic.Values.CopyTo(ReferencePosition, 0);

            for (int i = 0; i < count; i++)
            {
                // A formation counts only when both sids are found in it. If `sid` equals
                // `targetSid`, the result is true whenever that role is placed anywhere.
                if (ReferencePosition[i].GetRoleList().Exists(v => v.baseData.id.Equals(sid)))
                {
                    if (ReferencePosition[i].GetRoleList().Exists(v => v.baseData.id.Equals(targetSid)))
                    {
                        b = true;
                        return b;
                    }
                }
            }
            return b;
        }

        //检查对应的位置是不是空的
        public bool IsEmpty(int formationIndex, int postionIndex)
        {
            // Precondition: `formationIndex` must be a key and `postionIndex` must be inside
            // `PositionDataArray`. Otherwise the indexers throw.
            return m_FormationDic[formationIndex].PositionDataArray[postionIndex].roleData == null;
        }

        public void SetRoleInFormation(int index, int positionIndex, RoleData roleData)
        {
            // The role is placed first, then three events follow: the formation update (with the
            // index and the role), a task refresh, and the entry effect for the slot
            // `positionIndex`.
            m_FormationDic[index].AddRole(positionIndex, roleData);
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate, index, roleData);
            AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationItemShowEffect, "Effect/uiEffect/UI_buzhen/UI_buzhen_shangchang", positionIndex);
        }

        public void SetMagicInFormation(int formationIndex, long magicDragonSid)
        {
            // Records the dragon on the formation and tells `MagicDragonModel` which formation now
            // holds it, before any listener reacts to the update event.
            m_FormationDic[formationIndex].mMagicDragonID = magicDragonSid;
            MagicDragonModel.Instance.SetMagicDragonState(magicDragonSid, formationIndex);
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate);
            AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationItemShowEffect, "Effect/uiEffect/UI_buzhen/UI_buzhen_shangchang", FormationData.formationHeroMaxCount);
            // Formation 0 affects PVE hero attributes and every other formation affects PVP
            // attributes, so only the matching set is recalculated.
            if (formationIndex == 0)
            {
                BagManager.Inst.UpdateAllHeroPVEAttribute();
            }
            else
            {
                BagManager.Inst.UpdateAllHeroPVPAttribute();
            }
        }

        public void SetRoleOutFormation(int index, int positionIndex, bool bNeedCheckGarrisonState = true)
        {
            // Does nothing when the formation key is missing or the slot is already empty. In
            // those cases no event is raised.
            if (m_FormationDic.ContainsKey(index))
            {
                RoleData config = m_FormationDic[index].PositionDataArray[positionIndex].roleData;
                if (config != null)
                {
                    m_FormationDic[index].RemoveRole(positionIndex, bNeedCheckGarrisonState);
                    // When the last role leaves and the check flag is set, the formation may fall
                    // back to its not-edited state, and auto supply is turned off for the
                    // now-empty team. With the flag false, an empty team keeps its state and its
                    // auto supply setting.
                    if (bNeedCheckGarrisonState && m_FormationDic[index].GetRoleList().Count == 0)
                    {
                        m_FormationDic[index].CheckAndUpdateNotEdited();
                        m_FormationDic[index].IsAutoSupply = false;
                    }
                    // The event carries the removed role, taken before `RemoveRole`, so listeners
                    // can tell which card left.
                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate, index, config);
                    AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
                }
            }
        }

        public long SetMagicDragonOutFormation(int formationIndex)
        {
            // Returns the sid of the dragon that was removed, or 0 when the formation is unknown
            // or holds no dragon. This makes 0 the "nothing removed" value for callers.
            long magicSid = 0;
            if (m_FormationDic.ContainsKey(formationIndex))
            {
                if (m_FormationDic[formationIndex].mMagicDragonID != 0)
                {
                    magicSid = m_FormationDic[formationIndex].mMagicDragonID;
                    // The dragon is removed before attributes are recalculated, so the
                    // recalculation no longer counts it. The branch below picks PVE for formation
                    // 0 and PVP for all others, as in `SetMagicInFormation`.
                    m_FormationDic[formationIndex].RemoveMagicDragon(true);
                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate);
                    AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
                    //为所有的魔龙队伍都刷新一遍属性
                        if (formationIndex == 0)
                        {
                            BagManager.Inst.UpdateAllHeroPVEAttribute();
                        }
                        else
                        {
                            BagManager.Inst.UpdateAllHeroPVPAttribute();
                        }
                }
            }
            return magicSid;
        }

        public void ExchangeCardInSameFormation(int formationIndex, int nowPostionIndex, int targetPositionIndex)
        {
            if (m_FormationDic.ContainsKey(formationIndex))
            {
                RoleData referNowRole = m_FormationDic[formationIndex].PositionDataArray[nowPostionIndex].roleData;
                RoleData referTargetRole = m_FormationDic[formationIndex].PositionDataArray[targetPositionIndex].roleData;
                PositionData nowPositionData = m_FormationDic[formationIndex].PositionDataArray[nowPostionIndex];
                PositionData targetPositionData = m_FormationDic[formationIndex].PositionDataArray[targetPositionIndex];
                // Precondition: the slot `nowPostionIndex` must hold a role, because both branches
                // write to `referNowRole`. The target slot decides whether this is a move or a
                // swap.
                if (referTargetRole == null)
                {
                    // Move into an empty slot. The role's own index, the target slot's role and
                    // `State` (1 = occupied) are set, and the source is cleared with `State` 0.
                    // One entry effect and one exit effect are played.
                    referNowRole.CurrentPositionIndex = targetPositionIndex;
                    targetPositionData.roleData = referNowRole;
                    targetPositionData.State = 1;
                    nowPositionData.roleData = null;
                    nowPositionData.State = 0;
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationItemShowEffect, "Effect/uiEffect/UI_buzhen/UI_buzhen_shangchang", targetPositionData.Index);
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationItemShowEffect, "Effect/uiEffect/UI_buzhen/UI_buzhen_xiachang", nowPositionData.Index);
                }
                else
                {
                    // Swap: both roles exchange `CurrentPositionIndex` and slots, and both slots
                    // stay marked occupied. Both slots get the entry effect.
                    referNowRole.CurrentPositionIndex = targetPositionIndex;
                    referTargetRole.CurrentPositionIndex = nowPostionIndex;
                    nowPositionData.roleData = referTargetRole;
                    targetPositionData.roleData = referNowRole;
                    targetPositionData.State = 1;
                    nowPositionData.State = 1;
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationItemShowEffect, "Effect/uiEffect/UI_buzhen/UI_buzhen_shangchang", nowPositionData.Index);
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationItemShowEffect, "Effect/uiEffect/UI_buzhen/UI_buzhen_shangchang", targetPositionData.Index);
                }
                Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate, formationIndex);
                AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
            }
        }

        //通过hero ID 获取hero
        public RoleData GetRoleData(long id)
        {
            RoleData result = null;
            int count = m_FormationDic.Count;
            FormationData[] ReferencePosition = new FormationData[count];
            m_FormationDic.Values.CopyTo(ReferencePosition, 0);
            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < ReferencePosition[i].GetRoleList().Count; j++)
                {
                    // Here roles are matched by `baseConfig.id`, unlike the sid lookups above,
                    // which use `baseData.id`.
                    long dataId = ReferencePosition[i].GetRoleList()[j].baseConfig.id;
                    if (dataId.Equals(id))
                    {
                        result = ReferencePosition[i].GetRoleList()[j];
                        break;
                    }
                }
            }

            // A negative `FormationFighting` means the role's combat value has not been computed
            // yet. All of its properties are recalculated before the role is returned, so callers
            // get a usable value.
            if (result != null && result.FormationFighting < 0)
            {
                result.OnUpdateProp(RoleData.PropModelType.All, true);
            }
            return result;
        }
        //返回阵上所有卡   
        public List<RoleData> GetAllRoleInFormation()
        {
            // Gathers roles from every formation in enumeration order. A role present in two
            // formations would appear twice.
            List<RoleData> roleList = new List<RoleData>();
            int count = m_FormationDic.Count;
            FormationData[] ReferencePosition = new FormationData[count];
            m_FormationDic.Values.CopyTo(ReferencePosition, 0);
            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < ReferencePosition[i].GetRoleList().Count; j++)
                {
                    roleList.Add(ReferencePosition[i].GetRoleList()[j]);
                }
            }
            return roleList;
        }

        //返回关卡布阵中记录的最高战力
        public int GetAllFightingInFormation()
        {
            int allFighting = 0;
            List<RoleData> roleList = new List<RoleData>();
            int count = m_FormationDic.Count;
            FormationData[] ReferencePosition = new FormationData[count];
            m_FormationDic.Values.CopyTo(ReferencePosition, 0);
            int maxFighting = 0;
            for (int i = 0; i < count; i++)
            {
                // Only formations of type `LevelFormation` are compared. Other formation types
                // never affect the stored maximum.
                if(ReferencePosition[i].FormationType==ShowFormationType.LevelFormation)
                {
                    var tempFormationFarting = ReferencePosition[i].GetFighting();
                    if(tempFormationFarting>maxFighting)
                    {
                        maxFighting= tempFormationFarting;
                    }
                }
            }
            // The cached best value only rises. For example, with cached 5000 and level formations
            // at 4200 and 6100, both the cache and `PlayerPrefs` become 6100. If the formations
            // later drop to 3000, 6100 is still returned.
            if (maxFighting > PlayerModel.Inst.cacheMaxFight)
            {
                PlayerModel.Inst.cacheMaxFight = maxFighting;
                PlayerPrefsManager.Instance.SetMaxFight(maxFighting);
            }
            return PlayerModel.Inst.cacheMaxFight;
        }

        /// <summary>
        /// 获取指定布阵坐标下的布阵战力
        /// </summary>
        /// <param name="index">布阵坐标</param>
        /// <returns></returns>
        public int GetTheFightingOfForamtion(int index)
        {
            int formationFighting = 0;
            // An unknown index gives 0 rather than an error, so 0 means both "empty" and "not
            // found".
            if (m_FormationDic.ContainsKey(index))
            {
                FormationData formationData = m_FormationDic[index];
                formationFighting = formationData.GetFighting();
            }
            return formationFighting;
        }

        /// <summary>
        /// 地图布阵是否已经有相同ID的英雄
        /// </summary>
        /// <param name="_RoleSID"></param>
        /// <returns></returns>
        public bool HasSameSIDHeroInSlgFormation(long _RoleSID)
        {
            int count = m_FormationDic.Count;
            FormationData[] ReferencePosition = new FormationData[count];
            m_FormationDic.Values.CopyTo(ReferencePosition, 0);
            for (int i = 0; i < count; i++)
            {
                // Entries with `id` 0 are skipped, so only formations with a nonzero id are
                // checked. Roles are compared by `sid`.
                if (ReferencePosition[i].id != 0)
                {
                    for (int j = 0; j < ReferencePosition[i].GetRoleList().Count; j++)
                    {
                        if (ReferencePosition[i].GetRoleList()[j].sid == _RoleSID)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 获取快速布阵队列中有英雄的队伍
        /// </summary>
        public List<FormationData> GetAllQuickQueueShowFormations()
        {
            List<FormationData> target = new List<FormationData>();
            List<FormationData> formationList = new List<FormationData>(FormationDic.Values);
            for (int i = 0; i < formationList.Count; i++)
            {
                FormationData tmpFormation = formationList[i];
                // A formation is listed only if it is unlocked, has left the `NotEdited` state and
                // holds at least one role.
                if (!tmpFormation.IsLocked() && tmpFormation.CurrentState != FormationState.NotEdited && tmpFormation.GetRoleList().Count != 0)
                {
                    target.Add(formationList[i]);
                }
            }
            return target;
        }
        public int GetAllRoleCountInFormation()
        {
            int count = 0;
            int formationCount = m_FormationDic.Count;
            FormationData[] data = new FormationData[formationCount];
            m_FormationDic.Values.CopyTo(data, 0);
            for (int i = 0; i < formationCount; i++)
            {
                // Sums the role counts of all formations. A role placed in two formations is
                // counted twice.
                count += data[i].GetRoleList().Count; ;
            }
            return count;
        }

        /// <summary>
        /// 获取可编辑队伍布阵的索引
        /// 如果没有，返回第二条布阵的，坐标
        /// </summary>
        /// <returns></returns>
        public int GetCanEditorFormationIndex()
        {
            // The loop treats keys 1 to Count-1 as present, which relies on keys being contiguous
            // from 0. Key 0 is never offered.
            for (int i = 1; i < FormationDic.Count; i++)
            {
                // A slot qualifies only when its config reports it unlocked and the formation
                // itself allows editing. If none qualifies, 1 is returned, whatever its state.
                FormationConfig conf = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(i);
                if (conf.IsFormationUnlock() && FormationDic[i].CanEdite())
                {
                    return i;
                }
            }
            return 1;
        }

        public int GetBattleOutTownFormationIndex(MapTileTownData _tile)
        {
            for (int i = 1; i < FormationDic.Count; i++)
            {
                FormationConfig conf = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(i);
                FormationData data = FormationDic[i];
                // Within one ascending scan, a slot is accepted either because it is free to edit,
                // or because its army is already defending this same city tile (`Mapcity_Defense`
                // at `_tile.Config.id`). The lowest such key wins, with 1 as the fallback.
                if (conf.IsFormationUnlock() && FormationDic[i].CanEdite())
                {
                    return i;
                }
                else if (data.ArmyData != null && data.ArmyData.endPosInfo == _tile.Config.id && data.ArmyData.State == FormationState.Mapcity_Defense)
                {
                    return i;
                }
            }
            return 1;
        }

        /// <summary>
        /// 获取可用来求助的阵容
        /// </summary>
        public FormationData GetCanSweepFormationData()
        {
            foreach (FormationData curData in m_FormationDic.Values)
            {
                // Returns the first formation, in enumeration order, for which
                // `CanGoOutToBattle(false)` is true, or null when none can go.
                if (curData.CanGoOutToBattle(false))
                {
                    return curData;
                }
            }
            return null;
        }

        public int GetReachFightCapacityFormationCount(int _ReachFightCapacity)
        {
            int count = 0;
            List<FormationData> formationList = new List<FormationData>(FormationDic.Values);
            for (int i = 0; i < formationList.Count; i++)
            {
                // The threshold is inclusive. For example, with a threshold of 8000, teams at 8000
                // and 9000 both count, and one at 7999 does not.
                if (formationList[i].GetFighting() >= _ReachFightCapacity)
                {
                    count++;
                }
            }
            return count;
        }

        public int GetReachSoldierCapacityFormationCount(int _ReachSoldierCapacity)
        {
            int count = 0;
            List<FormationData> formationList = new List<FormationData>(FormationDic.Values);
            for (int i = 0; i < formationList.Count; i++)
            {
                // Same inclusive count as above, but it tests each formation's maximum soldier
                // count instead of its combat value.
                if (formationList[i].GetMaxSoilderCount() >= _ReachSoldierCapacity)
                {
                    count++;
                }
            }
            return count;
        }

        #region 驻防相关

        /// <summary>
        /// 初始化驻防数据
        /// </summary>
        public void InitGarrisonData(ErlArray array)
        {
            // Replaces the whole friend list. Payload: element 0 is the id of the player's own
            // garrison team, and element 1 is a list of [roleUid, roleName, teamIndex, state]
            // entries.
            m_FriendFormationList.Clear();
            int index = 0;
            int teamId = StringUtils.Str2Int(array.Value[index++].GetValueString());
            var friendArray = array.Value[index++] as ErlArray;
            for (int i = 0; i < friendArray.Value.Length; i++)
            {
                // Each friend entry is read by fixed position, so the server's field order must
                // match indexes 0 to 3.
                var infoArray = friendArray.Value[i] as ErlArray;
                string roleUid = infoArray.Value[0].GetValueString();
                string roleName = infoArray.Value[1].GetValueString();
                int teamIndex = StringUtils.Str2Int(infoArray.Value[2].GetValueString());
                int state = StringUtils.Str2Int(infoArray.Value[3].GetValueString());
                OtherFormationData data = new OtherFormationData(roleUid, roleName, teamIndex, state);
                m_FriendFormationList.Add(data);
            }
            //这边需要CheckNeedShopFriendTeamComing 来判断新好友到来
            CheckNeedShopFriendTeamComing();
            //自己的队伍也塞进去，有权限、其他的啥的可以塞一个对象做标记一起都哪管理
            SetCurGarrisonData(teamId);
        }

        /// <summary>
        /// 驻防队伍调整位置
        /// </summary>
        /// <param name="originPos"></param>
        /// <param name="resultPos"></param>
        public void SendChangeTeamPos(int originPos, int resultPos, CallBack back)
        {
            // The local list changes only after the server confirms. Positions are 1-based and
            // resolved through `GetFriendData`, so an index outside 1 to Count gives null.
            GameNetBase.getNet<FormationNet>().SendChangeGarrisonTeamPos(originPos, resultPos, () =>
            {
                OtherFormationData originData = GetFriendData(originPos);
                OtherFormationData resultData = GetFriendData(resultPos);
                int originIndex = m_FriendFormationList.IndexOf(originData);
                int resultIndex = m_FriendFormationList.IndexOf(resultData);
                // When both positions hold a team, the two list entries swap places. For example,
                // moving 1 to 3 in [A, B, C] gives [C, B, A].
                if (originData != null && resultData != null)
                {
                    m_FriendFormationList[originIndex] = resultData;
                    m_FriendFormationList[resultIndex] = originData;
                }
                else if (originData != null)
                {
                    // When only the source exists, the target is past the end of the list. The
                    // team is moved to the end instead. For example, moving 1 to 5 in [A, B, C]
                    // gives [B, C, A].
                    m_FriendFormationList.RemoveAt(originIndex);
                    m_FriendFormationList.Add(originData);
                }
                else
                {
                    // When the source position is empty, the method only logs a warning and
                    // returns, and `back` is not called.
                    Log.Warning("error at : ChangeFreindDataPos!");
                    return;
                }

                if (back != null)
                {
                    back();
                }
            });
        }

        public bool IsExistFriendTeam(int teamIndex)
        {
            // Converts a combined team index into a friend-list index by subtracting the own
            // formation count plus one. For example, with 5 own formations, team index 8 gives 2,
            // which is true when the list has at least 3 friends.
            int index = teamIndex - FormationDic.Count - 1;
            if (m_FriendFormationList.Count > index) return true;
            return false;
        }

        /// <summary>
        /// 没看过的新增好友驻防队伍会飘下来
        /// </summary>
        public void CheckNeedShopFriendTeamComing()
        {
            if (m_FriendFormationList.Count > 0)
            {
                // Pairs of (role uid, team id) saved when the garrison view was last opened, as
                // written by `SetOpenGarrisonRecord`.
                List<KeyValuePair<string, int>> openedPairList = PlayerPrefsManager.Instance.GetGarrisonOpenLastTime();
                bool bNew = false;
                for (int i = 0; i < m_FriendFormationList.Count; i++)
                {
                    OtherFormationData curFriendData = m_FriendFormationList[i];
                    bNew = false;
                    for (int openedPairIndex = 0; openedPairIndex < openedPairList.Count; openedPairIndex++)
                    {
                        // `bNew` is set to true when this friend's uid and team id are found among
                        // the saved pairs, meaning the team has already been seen.
                        if (openedPairList[openedPairIndex].Key == curFriendData.RoleUid)
                        {
                            if (openedPairList[openedPairIndex].Value == curFriendData.TeamId)
                            {
                                bNew = true;
                            }
                        }
                    }
                    //有未打开过的好友驻防，需要飘队伍
                    if (bNew == false)
                    {
                        // The first friend team not found among the saved pairs raises the flag
                        // and stops the scan.
                        IfNeedShowFriendArmyCome = true;
                        break;
                    }
                }
                //有飘的标记，但是刚刚有好友赠兵呢？
                if (bNew && IfNeedShowFriendArmyCome==true)
                {
                    // `bNew` is still true here only when the loop finished without breaking,
                    // meaning every friend team was already seen. In that case an earlier raised
                    // flag is cleared.
                    IfNeedShowFriendArmyCome = false;
                }
            }
            else
            {
                IfNeedShowFriendArmyCome = false;
            }
        }
        /// <summary>
        /// Backing field for the flag below. `OnReceiveGarrisonRemoveFriend` reads it directly, so
        /// reading it does not depend on the property.
        /// </summary>
        bool m_bIfNeedShowFriendArmyCome = false;
        public bool IfNeedShowFriendArmyCome
        {
            get
            {
                return m_bIfNeedShowFriendArmyCome;
            }
            set
            {
                // The UI event is raised only on a real change, so setting the flag to its current
                // value is silent.
                if (value != m_bIfNeedShowFriendArmyCome)
                {
                    m_bIfNeedShowFriendArmyCome = value;
                    AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.Garrison_FriendUpdate);
                }
            }
        }

        /// <summary>
        /// 获取好友驻防部队信息
        /// </summary>
        public void GetGarrisonFriendArmy(MapArmyData _data, CallBack<object> back)
        {
            // Fetches a friend army shown on the map. A new `OtherFormationData` is built each
            // time from the map army's owner and sid, with state 0. Nothing is cached or added to
            // the friend list.
            GameNetBase.getNet<FormationNet>().SendGetOtherGarry(_data.userUid, _data.armySid, (args) =>
            {
                ErlArray array = args as ErlArray;
                OtherFormationData data = new OtherFormationData(_data.userUid, _data.userName, _data.armySid, 0);
                data.InitFormationData(array);
                if (back != null)
                    back(data);
            });
        }

        /// <summary>
        /// 点击验证逻辑
        /// </summary>
        /// <param name="teamIndex"></param>
        /// <param name="back"></param>
        public void GetGarrisonFriendArmy(int teamIndex, CallBack<object> back)
        {
            // `teamIndex` is 1-based. For example, team 1 reads list index 0. An index past the
            // end calls `back(null)`.
            int index = teamIndex - 1;
            if (m_FriendFormationList.Count > index)
            {
                OtherFormationData data = m_FriendFormationList[index];
                // Already-loaded data is reused unless it has been marked for refresh. Otherwise
                // the server is asked again and the same object is filled in place, so anyone
                // holding a reference to it sees the new data.
                if (data.IfGetData && !data.needRefresh)
                {
                    if (back != null)
                        back(data);
                }
                else
                {
                    GameNetBase.getNet<FormationNet>().SendGetOtherGarry(data.RoleUid, data.TeamId, (args) =>
                    {
                        ErlArray array = args as ErlArray;
                        data.InitFormationData(array);
                        if (back != null)
                            back(data);
                    });
                }
            }
            else
            {
                if (back != null)
                    back(null);
            }
        }

        public OtherFormationData GetFriendData(int teamIndex)
        {
            // Valid positions are 1 to Count. Anything else, including 0 and negative values,
            // returns null.
            if (m_FriendFormationList.Count >= teamIndex && teamIndex > 0)
            {
                return m_FriendFormationList[teamIndex - 1];
            }
            return null;
        }

        public OtherFormationData GetFriendData(string roleUid, int teamIndex)
        {
            for (int i = 0; i < m_FriendFormationList.Count; i++)
            {
                // Finds a friend team by both owner uid and team id. One owner can have several
                // teams in the list.
                if (m_FriendFormationList[i].RoleUid == roleUid && m_FriendFormationList[i].TeamId == teamIndex)
                    return m_FriendFormationList[i];
            }
            return null;
        }

        /// <summary>
        /// 队伍是否忙碌
        /// </summary>
        public bool IsBusy(int formationIndex)
        {
            bool ret = false;
            // Any state other than `NotEdited` and `Idle` counts as busy here, including
            // `Garrison`. `BusyFormationCount` treats garrison differently. Unknown keys throw.
            FormationData data = m_FormationDic[formationIndex];
            if (data.CurrentState != FormationState.NotEdited && data.CurrentState != FormationState.Idle)
                ret = true;
            return ret;
        }

        /// <summary>
        /// 是否有驻防
        /// </summary>
        public bool IsHasGarrison()
        {
            // `GetGarrisonTeamPos` uses 0 to mean "none", so only garrison keys above 0 make this
            // true.
            return GetGarrisonTeamPos() > 0;
        }

        /// <summary>
        /// 当前驻防的队伍
        /// </summary>
        public int GetGarrisonTeamPos()
        {
            // Returns the key of the first formation in `Garrison` state, in enumeration order.
            foreach (KeyValuePair<int, FormationData> kv in m_FormationDic)
            {
                if (kv.Value.CurrentState == FormationState.Garrison)
                    return kv.Key;
            }
            return 0;
        }
        /// <summary>
        /// 设置驻防队伍信息
        /// </summary>
        /// <param name="teamId"></param>
        private void SetCurGarrisonData(int teamId)
        {
            // Keeps at most one own formation in `Garrison`. The given team is promoted, and any
            // other garrisoned team is set to `Idle`. A `teamId` that matches no key leaves no
            // team garrisoned.
            foreach (KeyValuePair<int, FormationData> kv in m_FormationDic)
            {
                if (kv.Key == teamId)
                    kv.Value.UpdateState(FormationState.Garrison);
                else
                {
                    // Only teams that are currently garrisoned are demoted. Teams that are
                    // marching, collecting and so on keep their state.
                    if (kv.Value.CurrentState == FormationState.Garrison)
                        kv.Value.UpdateState(FormationState.Idle);
                }
            }
        }
        //仅仅判断有没有就行了
        public bool CheckHasGarrisonTeam()
        {
            // Also checks friend teams. So this can be true while `IsHasGarrison`, which checks
            // own formations only, is false.
            foreach (KeyValuePair<int, FormationData> kv in m_FormationDic)
            {
                if (kv.Value.CurrentState == FormationState.Garrison)
                    return true;
            }
            for(int i=0;i<m_FriendFormationList.Count;i++)
            {
                if (m_FriendFormationList[i].CurrentState == FormationState.Garrison)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// 设置队伍驻防
        /// </summary>
        /// <param name="formatSid"></param>
        /// <param name="back"></param>
        public void SendGarrisonSetTeam(long formatSid, CallBack back)
        {
            // The sid is cast to int for the request. On success, the local garrison state is
            // updated through `OnReceiveGarrisonSetTeamBack`.
            GameNetBase.getNet<FormationNet>().SendSetGarrisonTeam((int)formatSid, () => 
            {
                OnReceiveGarrisonSetTeamBack(formatSid, back);
            });
        }

        public void OnReceiveGarrisonSetTeamBack(long formatSid, CallBack back)
        {
            // Runs the same single-garrison rule as `InitGarrisonData`. The tip is shown after the
            // state has changed.
            SetCurGarrisonData((int)formatSid);
            PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Tip4"), 0.5f);
            // `back` is invoked without a null check here and in
            // `OnReceiveGarrisonCancelTeamBack`, so callers of these two paths must pass a
            // callback.
            back();
        }

        /// <summary>
        /// 取消驻防
        /// </summary>
        /// <param name="back"></param>
        public void SendGarrisonCancelTeam(CallBack back)
        {
            GameNetBase.getNet<FormationNet>().SendCancelGarrisonTeam(() => 
            {
                OnReceiveGarrisonCancelTeamBack(back);
            });
        }

        public void OnReceiveGarrisonCancelTeamBack(CallBack back)
        {
            // Cancelling affects every own formation in `Garrison` state and sets each to `Idle`.
            // No formation update event is raised here, unlike
            // `OnReceiveGarrisonDownArmyListener`.
            foreach (FormationData curData in m_FormationDic.Values)
            {
                if (curData.CurrentState == FormationState.Garrison)
                {
                    curData.UpdateState(FormationState.Idle);
                }
            }
            PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Tip5"), 0.5f);
            back();
        }

        public void OnReceiveGarrisonDownArmyListener(ErlArray array)
        {
            // Payload: [roleUid, teamPos]. Local state changes only when the uid is the current
            // player's own uid. Messages about other players are ignored.
            string roleUid = array.Value[0].GetValueString();
            int teamPos = StringUtils.Str2Int(array.Value[1].GetValueString());
            if (roleUid == PlayerModel.Inst.Uid)
            {
                foreach (FormationData curData in m_FormationDic.Values)
                {
                    if (curData.CurrentState == FormationState.Garrison)
                    {
                        curData.UpdateState(FormationState.Idle);
                    }
                }
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.OnFormationUpdate);
                AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
            }
        }

        public void RemoveAllFriendTeam()
        {
            // Clears every friend team and the "new arrival" flag. Because of the setter, clearing
            // the flag may itself raise `Garrison_FriendUpdate` before `Garrison_RemoveFriend` is
            // raised.
            m_FriendFormationList.Clear();
            IfNeedShowFriendArmyCome = false;
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.Garrison_RemoveFriend);
        }

        public void SendGarrisonSendBackTeam(string roleUid, int teamId, string pos, CallBack back)
        {
            // `pos` is passed to the server unchanged. The local removal uses `roleUid` and
            // `teamId` only.
            GameNetBase.getNet<FormationNet>().SendRepatriateGarrisonTeam(roleUid, teamId, pos, () => 
            {
                OnReceiveGarrisonSendBackTeamBack(roleUid, teamId, back);
            });
        }

        public void OnReceiveGarrisonSendBackTeamBack(string roleUid, int teamIndex, CallBack back)
        {
            // Removes the friend team that matches both uid and team id. If none matches,
            // `List.Remove(null)` changes nothing, and the tip is still shown.
            OtherFormationData data = GetFriendData(roleUid, teamIndex);
            int dataIndex = m_FriendFormationList.IndexOf(data);
            m_FriendFormationList.Remove(data);
            PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Tip8"), 0.5f);
            if (back != null)
                back();
        }

        /// <summary>
        /// 自动补兵
        /// </summary>
        public void SendGarraySetAutoSUpplyArmy(int formationID, bool bAuto, CallBack back)
        {
            // Local auto-supply state changes only after the server confirms the request.
            GameNetBase.getNet<FormationNet>().SendGarraySetAutoSupply(formationID, bAuto, () => 
            {
                OnReceiveGarrisonSetAutoSupplyArmy(formationID, bAuto, back);
            });
        }

        public void OnReceiveGarrisonSetAutoSupplyArmy(int formationID, bool bAuto, CallBack back)
        {
            // Indexer access: an unknown `formationID` throws here instead of being ignored.
            FormationDic[formationID].IsAutoSupply = bAuto;
            if (bAuto)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Tip6"), 0.5f);
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Tip7"), 0.5f);
            }
            if (back!=null)
            {
                back();
            }
        }

        /// <summary>
        /// 是否自动补兵
        /// </summary>
        public bool GetIsAutoSupply(int _FormationID)
        {
            // Reads through the shared `Instance` and returns false for unknown formation ids, so
            // callers can query any id.
            if (!Instance.FormationDic.ContainsKey(_FormationID))
            {
                return false;
            }
            FormationData _data = Instance.FormationDic[_FormationID];
            return _data.IsAutoSupply;
        }

        public void SendSetShowHero(int formationID, bool isShow, CallBack back)
        {
            // No request is sent. The show-hero preference is applied to `PlayerModel` at once,
            // and `formationID` is not used.
            OnReceiveSetShowHero(formationID, isShow, back);
        }

        private void OnReceiveSetShowHero(int formationID, bool isShow, CallBack back)
        {
            PlayerModel.Inst.IsShowHero = isShow;
            if (isShow)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Tip16"), 0.5f);
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Tip17"), 0.5f);
            }
            if (back != null)
                back();
        }

        #region 消息接收

        public void OnReceiveGarrisonAddFriend(ErlArray arr)
        {
            // Each entry has the same [roleUid, roleName, teamIndex, state] layout as in
            // `InitGarrisonData`. New teams are appended after the existing ones.
            int len = arr.Value.Length;
            for (int i = 0; i < len; i++)
            {
                ErlArray infoArray = arr.Value[i] as ErlArray;
                string roleUid = infoArray.Value[0].GetValueString();
                string roleName = infoArray.Value[1].GetValueString();
                int teamIndex = StringUtils.Str2Int(infoArray.Value[2].GetValueString());
                int state = StringUtils.Str2Int(infoArray.Value[3].GetValueString());
                OtherFormationData data = new OtherFormationData(roleUid, roleName, teamIndex, state);
                m_FriendFormationList.Add(data);
            }

            //增加好友驻防队伍之后，应该需要标记一下等级开放了，刚开放就马上消失很奇怪
            //处理办法先将这一个好友队伍的存储进去，然后再改状态
            IfNeedShowFriendArmyCome = true;
            // The flag is raised without consulting the saved opened pairs, so new arrivals are
            // marked even if the same uid and team were seen before.
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.Garrison_AddFriend);
        }

        public void OnReceiveGarrisonRemoveFriend(ErlArray arr)
        {
            // Payload: [roleUid, teamPos]. The team matching both values is removed from the list.
            string roleUid = arr.Value[0].GetValueString();
            int teamPos = StringUtils.Str2Int(arr.Value[1].GetValueString());
            OtherFormationData data = GetFriendData(roleUid, teamPos);
            int index = m_FriendFormationList.IndexOf(data);
            m_FriendFormationList.Remove(data);
            // The flag is re-evaluated only while it is raised. Removing the one unseen team can
            // leave only seen teams, in which case `CheckNeedShopFriendTeamComing` clears it.
            if (m_bIfNeedShowFriendArmyCome) 
            {
                CheckNeedShopFriendTeamComing();
            }
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.Garrison_RemoveFriend);
        }

        public void OnReceiveGarrisonAutoAddSoilder(ErlArray arr)
        {
            // Payload: [formation id, list of [roleSid, soldiers], idle soldier count, card use
            // count]. Role updates are applied only when the formation id is known locally.
            int gid = StringUtils.Str2Int(arr.Value[0].GetValueString());
            if (m_FormationDic.ContainsKey(gid))
            {
                FormationData data = m_FormationDic[gid];
                ErlArray roleArray = arr.Value[1] as ErlArray;
                for (int i = 0; i < roleArray.Value.Length; i++)
                {
                    ErlArray item = roleArray.Value[i] as ErlArray;
                    string roleSid = item.Value[0].GetValueString();
                    int soildiers = StringUtils.Str2Int(item.Value[1].GetValueString());
                    // Entries with sid "0" are skipped, so only real roles get a soldier update.
                    if (roleSid != "0")
                    {
                        data.UpdateRoleSoilderNum(roleSid, soildiers);
                    }
                }
            }
            // The drill-ground counters are updated even when the formation id was unknown,
            // because they come from fixed positions 2 and 3 of the payload.
            int idleSoldierCount = StringUtils.Str2Int(arr.Value[2].GetValueString());
            int CardUseCount = StringUtils.Str2Int(arr.Value[3].GetValueString());

            DrillGroundModel.Inst.Data.IdleSoldierCount = idleSoldierCount;
            DrillGroundModel.Inst.Data.cardUseCount = CardUseCount;

            AppMain.Instance.GlobalEvent.DispatchEvent(eName.OnFormationUpdate);
            AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
            // After soldiers are added, resource info is requested again so the displayed
            // resources follow the server.
            GameNetBase.getNet<UserInfoNet>().GetUserResInfoWithGM(false);
        }

        public void OnReceiveGarrisonChange(ErlArray arr)
        {
            // Payload: element 0 is a list of [formationIndex, [soldier list, id list]] entries.
            // Elements 1 and 2 are the idle soldier count and the card use count, in that order.
            ErlArray formationList = arr.Value[0] as ErlArray;
            for (int i = 0; i < formationList.Value.Length; i++)
            {
                ErlArray formationEntry = formationList.Value[i] as ErlArray;
                // Each formation entry is applied only if its key exists locally. Unknown
                // formations are skipped silently.
                int formationIndex = StringUtils.Str2Int(formationEntry.Value[0].GetValueString());
                ErlArray formationInfo = formationEntry.Value[1] as ErlArray;
                if (m_FormationDic.ContainsKey(formationIndex))
                {
                    FormationData data = m_FormationDic[formationIndex];
                    // Soldier entries are [roleSid, count]. Entries with sid "0" are skipped, as
                    // in `OnReceiveGarrisonAutoAddSoilder`.
                    ErlArray arrSoldiers = formationInfo.Value[0] as ErlArray;
                    ErlArray arrIds = formationInfo.Value[1] as ErlArray;

                    for (int roleSoldierIndex = 0; roleSoldierIndex < arrSoldiers.Value.Length; roleSoldierIndex++)
                    {
                        ErlArray item = arrSoldiers.Value[roleSoldierIndex] as ErlArray;
                        string roleSid = item.Value[0].GetValueString();
                        int soildiers = StringUtils.Str2Int(item.Value[1].GetValueString());
                        if (roleSid != "0")
                        {
                            data.UpdateRoleSoilderAndWeapon(roleSid, soildiers);
                        }
                    }
                }
            }
            // Note the different payload positions: here the idle count is at 1 and the card count
            // at 2, while the auto-add message uses 2 and 3.
            int idleSoldierCount = StringUtils.Str2Int(arr.Value[1].GetValueString());
            int CardUseCount = StringUtils.Str2Int(arr.Value[2].GetValueString());
            DrillGroundModel.Inst.Data.cardUseCount = CardUseCount;
            DrillGroundModel.Inst.Data.IdleSoldierCount = idleSoldierCount;

            AppMain.Instance.GlobalEvent.DispatchEvent(eName.OnFormationUpdate);
            AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
        }

        #endregion 消息接收

        public void SetOpenGarrisonRecord()
        {
            // Saves the current friend list as "seen". A later `CheckNeedShopFriendTeamComing`
            // compares against these pairs, so only teams that arrive afterwards raise the flag
            // again.
            IfNeedShowFriendArmyCome = false;
            PlayerPrefsManager.Instance.SetGarrisonOpenLastTime(m_FriendFormationList);
        }

        #endregion

        public void AddRolesExpInFormation(int gid, int exp)
        {
            // Zero or negative experience is ignored. An unknown team is logged and ignored rather
            // than throwing.
            if (exp <= 0)
            {
                return;
            }
            if (!m_FormationDic.ContainsKey(gid))
            {
                Log.Error("未找到需要增加队伍:" + gid);
                return;
            }
            List<RoleData> roleDataList = m_FormationDic[gid].GetRoleList();
            for (int i = 0; i < roleDataList.Count; i++)
            {
                if (roleDataList[i] != null)
                {
                    roleDataList[i].Exp += exp;
                }
            }
        }

        /// <summary>
        /// 地图移城时的队伍判断
        /// </summary>
        public void CanMoveCityWithFormation(CallBack callback)
        {
            // Moving the city needs confirmation while any friend team is garrisoned here.
            // `callback` then runs only if the player confirms the dialog.
            if (FriendFormationDic.Count > 0)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("Map_CityMove_Tip1"), "", "", (object[] p) =>
                {
                    callback();
                });
                return;
            }

            List<FormationData> _data_list = new List<FormationData>(Instance.FormationDic.Values);
            for (int i = 0; i < _data_list.Count; i++)
            {
                var tmpFormation = _data_list[i];
                // An unlocked team in any state other than `NotEdited`, `Idle` or `Garrison` (for
                // example `March` or `Collect`) also requires confirmation. Only the first such
                // team matters, because the method returns right after showing the dialog.
                if (tmpFormation.IsLocked() == false
                    && tmpFormation.CurrentState != FormationState.NotEdited
                    && tmpFormation.CurrentState != FormationState.Idle
                    && tmpFormation.CurrentState != FormationState.Garrison)
                {
                    PopViewManager.Instance.ShowConfirmView(Lang.get("Map_CityMove_Tip1"), "", "", (object[] p) =>
                    {
                        callback();
                    });
                    return;
                }
            }
            // With no friend teams and no active own teams, the move goes ahead at once without a
            // dialog.
            callback();

        }

        //忙碌队伍数量预估，队伍锁定、迁城的不算忙碌
        public int BusyFormationCount
        {
            get
            {
                // Counts unlocked teams that are away doing something. `Idle`, `Garrison` and
                // `NotEdited` teams are not counted, so this differs from `IsBusy`, which treats
                // `Garrison` as busy.
                int count = 0;
                List<FormationData> _data_list = new List<FormationData>(Instance.FormationDic.Values);
                for (int i = 0; i < _data_list.Count; i++)
                {
                    var tmpFormation = _data_list[i];
                    if (tmpFormation.IsLocked() == false
                        && tmpFormation.CurrentState != FormationState.Idle
                        && tmpFormation.CurrentState != FormationState.Garrison
                        && tmpFormation.CurrentState != FormationState.NotEdited
                        )
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// 检查是否空闲队列可编辑
        /// </summary>
        public bool CheckHasFormationToOperate()
        {
            List<FormationData> _data_list = new List<FormationData>(m_FormationDic.Values);
            for (int i = 0; i < _data_list.Count; i++)
            {
                // True as soon as any formation reports that it can be operated on. An empty
                // dictionary gives false.
                if (_data_list[i].CheckEnableOpeartion())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取指定锁定状态的队伍列表
        /// </summary>
        /// <param name="bLock"></param>
        /// <returns></returns>
        public List<int> GetFormationTeamByLockState(bool bLock)
        {
            List<int> resultList = new List<int>();
            List<FormationData> _data_list = new List<FormationData>(m_FormationDic.Values);
            for (int i = 0; i < _data_list.Count; i++)
            {
                // With `bLock` true, ids of locked formations are collected; with false, ids of
                // unlocked ones. Together the two calls cover every formation exactly once.
                if (bLock && _data_list[i].IsLocked()
                    || !bLock && _data_list[i].IsLocked() == false)
                {
                    resultList.Add((int)_data_list[i].id);
                }
            }
            return resultList;
        }

        /// <summary>
        /// 点击队伍， 一键补满空缺兵力
        /// </summary>
        public void OneKeyAllocate(int formationIndex, CallBack callBack, bool _IsAutoSupply = false)
        {
            // With `_IsAutoSupply` true this runs as one step of the
            // `ServerOneKeyAllocateAllFormation` chain. Every early exit then calls `callBack`
            // without showing a tip, so the chain always continues. In manual mode the early exits
            // show a tip instead, and `callBack` runs only after a successful server refill.
            FormationData _data = Instance.FormationDic[formationIndex];
            // In auto mode, teams that did not enable auto supply are skipped.
            if (_IsAutoSupply && !_data.IsAutoSupply)
            {
                if (callBack != null)
                {
                    callBack();
                }
                return;
            }
            // No idle soldiers in the drill ground means nothing can be added, so no request is
            // made.
            if (DrillGroundModel.Inst.Data.IdleSoldierCount == 0)
            {
                if (!_IsAutoSupply)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("FormationEnsure2"), 0.5f);
                }
                else
                {
                    if (callBack != null)
                    {
                        callBack();
                    }
                }
                return;
            }
            // Teams that cannot be edited (for example while away on the map) are not refilled. In
            // manual mode the player is told why through `ShowFormationStateTip`.
            if (_data.CanEdite())
            {
                if (_data.GetRoleList().Count.Equals(0))
                {
                    if (!_IsAutoSupply)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("FormationView_Tips_1"), 0.5f);
                    }
                    else
                    {
                        if (callBack != null)
                        {
                            callBack();
                        }
                    }
                }
                else
                {
                    // A team that is already full needs no request.
                    if (_data.IsFullSoldier())
                    {
                        if (!_IsAutoSupply)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("FormationView_Tips_3"), 0.5f);
                        }
                        else
                        {
                            if (callBack != null)
                            {
                                callBack();
                            }
                        }
                    }
                    else
                    {
                        List<RoleData> _roleDataList = _data.GetRoleList();
                        // Soldier counts are captured before the request, so the callback can
                        // compare them with the counts after the refill for each role.
                        Dictionary<long, RoleSoldierInfo> _oldRoleSoldierStateDic = _data.NowSoldierInfoDic();
                        // The server fills the whole team in one request. The loop below runs only
                        // after it answers.
                        GameNetBase.getNet<FormationNet>().SetSoldiersOneKey(formationIndex, () =>
                        {
                            for (int i = 0; i < _roleDataList.Count; i++)
                            {
                                RoleSoldierInfo oldSoldierInfo;
                                if (_oldRoleSoldierStateDic.TryGetValue(_roleDataList[i].sid, out oldSoldierInfo))
                                {
                                    string _str = string.Empty;
                                    // The change for each role is its new soldier count minus the
                                    // captured old count. For example, 120 before and 200 after
                                    // gives +80, shown in the "up" color. A negative value uses
                                    // the "down" color, and 0 shows nothing.
                                    int _addValue = _roleDataList[i].CurrentSoldierCount - oldSoldierInfo.count;

                                    if (_addValue != 0)
                                    {
                                        if (_addValue > 0)
                                        {
                                            _str = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(_roleDataList[i].baseConfig.quality), _roleDataList[i].name) + Lang.get("FormationView_Tips_6")
                                                    + ColorTools.HandlerTextAddColor(Def.PropertyUpColor, "+" + _addValue) + Lang.get("FormationView_Tips_7") + _roleDataList[i].CurrentSoldierCount;
                                        }
                                        else if (_addValue < 0)
                                        {
                                            _str = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(_roleDataList[i].baseConfig.quality), _roleDataList[i].name) + Lang.get("FormationView_Tips_6")
                                                    + ColorTools.HandlerTextAddColor(Def.PropertyDownColor, _addValue.ToString()) + Lang.get("FormationView_Tips_7") + _roleDataList[i].CurrentSoldierCount;
                                        }
                                        if (!_IsAutoSupply)
                                        {
                                            // Each role's tip is delayed by 0.3 × (i + 2) seconds,
                                            // so tips appear one after another. For example, i = 0
                                            // waits 0.6 s and i = 1 waits 0.9 s.
                                            PopViewManager.Instance.ShowFloatView_Alone(_str, false, true, true, 0.3f * (i + 2), 0.3f * (i + 2));
                                        }
                                    }
                                }
                            }

                            // If any role is still below its maximum after the refill, the "not
                            // enough soldiers" tip is shown once in manual mode.
                            foreach (KeyValuePair<long, RoleSoldierInfo> item in _data.NowSoldierInfoDic())
                            {
                                if (item.Value.maxCount != item.Value.count)
                                {
                                    if (!_IsAutoSupply)
                                    {
                                        PopViewManager.Instance.ShowFloatView(Lang.get("FormationEnsure2"), 0.5f, 0.5f);
                                    }
                                    break;
                                }
                            }
                            // The completion tip and `callBack` follow the per-role tips. In auto
                            // mode `callBack` moves the chain on to the next formation.
                            if (!_IsAutoSupply)
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.get("FormationEnsure"), 0.5f);
                            }
                            if (callBack != null)
                            {
                                callBack();
                            }
                        });
                        
                    }
                }
            }
            else
            {
                if (!_IsAutoSupply)
                {
                    ShowFormationStateTip(_data);
                }
                else
                {
                    if (callBack != null)
                    {
                        callBack();
                    }
                }
            }
        }

        /// <summary>
        /// 一键给队伍补兵
        /// </summary>
        public void ServerOneKeyAllocateAllFormation(CallBack _CallBack)
        {
            // Starts from -1 because the iterator increments before reading, so the first step
            // handles list position 0.
            curAutoIndex = -1;
            mOnekeyCallBack = _CallBack;
            ServerOneKeyAllocateIterator();
        }

        /// <summary>
        /// Chain state shared by the iterator: the position of the formation being processed and
        /// the callback to run once all formations are done. A new call to
        /// `ServerOneKeyAllocateAllFormation` resets both.
        /// </summary>
        int curAutoIndex = 0;
        CallBack mOnekeyCallBack = null;
        public void ServerOneKeyAllocateIterator()
        {
            curAutoIndex++;
            // The keys are re-read on each step, so `curAutoIndex` is a position in the current
            // key list, not a formation id.
            List<int> _ids = new List<int>(Instance.FormationDic.Keys);
            if (curAutoIndex < _ids.Count)
            {
                // Passes itself as the completion callback. In auto mode `OneKeyAllocate` calls it
                // on every path, so each formation is processed in turn. Steps that need the
                // server wait for its reply before moving on.
                OneKeyAllocate(_ids[curAutoIndex], ServerOneKeyAllocateIterator, true);
            }
            else
            {
                // Runs once the position passes the last key. `mOnekeyCallBack` is invoked
                // directly, so `_CallBack` must be non-null.
                mOnekeyCallBack();
            }
        }

        //获取布阵状态，tips显示用
        public void ShowFormationStateTip(FormationData data)
        {
            // Shows a tip only for states listed here. `Idle`, `NotEdited` and other unlisted
            // states produce no message.
            switch (data.CurrentState)
            {
                case FormationState.March:
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip1"), 0.5f);
                        break;
                    }
                case FormationState.TransPort:
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip9"), 0.5f);
                        break;
                    }
                case FormationState.March_GoBack:
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip2"), 0.5f);
                        break;
                    }
                case FormationState.Garrison:
                case FormationState.MapBuidingDefense:
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip3"), 0.5f);
                        break;
                    }
                case FormationState.HelpDefense:
                    {
                        MapArmyData _data = GameUtils.GetArmyData(data);
                        PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip13"), 0.5f);
                        break;
                    }
                case FormationState.Collect:
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip5"), 0.5f);
                        break;
                    }
                case FormationState.Mapcity_Defense:
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip7"), 0.5f);
                        break;
                    }
                case FormationState.Patrol:
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip8"), 0.5f);
                        break;
                    }
                case FormationState.JiJieXingJunZhong:
                case FormationState.JiJieDengDai:
                case FormationState.JiJieDaGuai:
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip14"), 0.5f);
                        break;
                    }
            }
        }

        //算上弄巫术敌对开采的行军状态  服务器状态对应的队伍状态
        public FormationState ServerStateToFormationState(FormationServerState _state)
        {
            // States not listed below map to `Idle`, so a new server state shows up as an idle
            // team until a mapping is added here.
            FormationState result = FormationState.Idle;
            switch (_state)
            {
                case FormationServerState.March:
                case FormationServerState.Map_Patrol_March:
                case FormationServerState.HelpDefense_March:
                case FormationServerState.Map_City_March:
                case FormationServerState.Map_In_To_Out_Fight:
                case FormationServerState.MapBuilding_Def_March:
                case FormationServerState.MapBuilding_Atk_March:
                case FormationServerState.Sociaty_Armament_March:
                case FormationServerState.TransPortDepart:
                    result = FormationState.March;
                    break;
                case FormationServerState.March_GoBack:
                case FormationServerState.Collect_GoBack:
                case FormationServerState.Map_Patrol_GoBack1:
                case FormationServerState.Map_Patrol_GoBack2:
                case FormationServerState.Map_Patrol_GoBack3:
                case FormationServerState.Map_Patrol_GoBack5:
                case FormationServerState.HelpDefense_GoBack:
                case FormationServerState.Map_Patrol_GoBack4:
                case FormationServerState.Map_City_GoBack:
                case FormationServerState.Map_Patrol_GoBack6:
                case FormationServerState.Map_Patrol_GoBack7:
                case FormationServerState.JiJieFanHui:
                case FormationServerState.JiJieDaGuaiFanHui:
                case FormationServerState.TransPortBack:
                    result = FormationState.March_GoBack;
                    break;
                case FormationServerState.Garrison:
                    result = FormationState.Garrison;
                    break;
                case FormationServerState.HelpDefense:
                    result = FormationState.HelpDefense;
                    break;
                case FormationServerState.Collect:
                    result = FormationState.Collect;
                    break;
                case FormationServerState.Mapcity_Defense:
                    result = FormationState.Mapcity_Defense;
                    break;
                case FormationServerState.Map_Patrol1:
                    result = FormationState.Patrol;
                    break;
                case FormationServerState.MapBuilding_HelpDefense:
                    result = FormationState.MapBuidingDefense;
                    break;
                case FormationServerState.LookBrid:
                    result = FormationState.LookBrid;
                    break;
                case FormationServerState.LookBrid_GoBack:
                    result = FormationState.LookBrid_GoBack;
                    break;
                case FormationServerState.JiJieXingJunZhong:
                    result = FormationState.JiJieXingJunZhong;
                    break;
                case FormationServerState.JiJieDengDai:
                // `OnDragonHole` shares the `JiJieDengDai` client state, so it gets the same busy
                // tip in `ShowFormationStateTip`.
                case FormationServerState.OnDragonHole:
                    result = FormationState.JiJieDengDai;
                    break;
                case FormationServerState.JiJieDaGuai:
                    result = FormationState.JiJieDaGuai;
                    break;
            }
            return result;
        }
        public override void Dispose()
        {
            // Clears both collections after the base disposal, so a disposed instance holds no
            // formations or friend teams.
            base.Dispose();
            m_FormationDic.Clear();
            m_FriendFormationList.Clear();
        }

        private int GetMaxNum()
        {
            // The number of configured formation slots. PVP scans use it as the exclusive upper
            // bound, starting from key 1.
            return ConfigManager.Instance.GetConfigCount<FormationConfig>();
        }

        /// <summary>
        /// 检查指定魔龙在哪个阵容
        /// </summary>
        /// <returns>q_id</returns>
        public int GetMagicDragonInFormationInPvp(long _sid)
        {
            // Scans PVP keys 1 to the config count minus 1, skipping missing keys, and returns the
            // first key holding this dragon sid, or -1 when none does.
            for (int i = 1; i < GetMaxNum(); i++)
            {
                if (FormationDic.ContainsKey(i))
                {
                    FormationData target = FormationDic[i];
                    if (target.mMagicDragonID == _sid)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// 检查布阵中是否对魔龙的拥有权, 竞技场魔龙唯一
        /// </summary>
        /// <param name="_dragonSid"></param>
        public bool GetPossessMagicDragonInFormationInPvp(out long _dragonSid)
        {
            // Returns true with the sid of the first PVP formation, by ascending key, that holds
            // any dragon. Otherwise it returns false with the sid set to 0.
            for (int i = 1; i < GetMaxNum(); i++)
            {
                if (FormationDic.ContainsKey(i))
                {
                    FormationData target = FormationDic[i];
                    if (target.mMagicDragonID != 0)
                    {
                        _dragonSid = target.mMagicDragonID;
                        return true;
                    }
                }
            }
            _dragonSid = 0;
            return false;
        }

        /// <summary>
        /// 获取指定角色所在的阵型
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="isCheckPVE"></param>
        /// <returns></returns>
        public FormationData GetCurRoleIDInFormation(string uid, bool isCheckPVE = false)
        {
            FormationData target = null;
            if (isCheckPVE)
            {
                // With `isCheckPVE`, only formation 0 is searched. Otherwise only keys 1 and up
                // are searched, so a role in formation 0 is not found in the default mode.
                if (FormationDic.ContainsKey(0))
                {
                    FormationData mFormationData = FormationDic[0];
                    if (mFormationData.GetRoleList().Exists(v => v.uid.Equals(uid)))
                    {
                        target = mFormationData;
                    }
                }
            }
            else
            {
                // Stops at the first PVP formation, by ascending key, whose roles include `uid`.
                // Null means the role is in none of them.
                for (int i = 1; i < GetMaxNum(); i++)
                {
                    if (FormationDic.ContainsKey(i))
                    {
                        FormationData mFormationData = FormationDic[i];
                        if (mFormationData.GetRoleList().Exists(v => v.uid.Equals(uid)))
                        {
                            target = mFormationData;
                            break;
                        }
                    }
                }
            }
            return target;
        }

        public long GetPveMagicDragonSid()
        {
            // Returns 0 both when formation 0 has no dragon and when formation 0 does not exist.
            if (FormationDic.ContainsKey(0))
            {
                return FormationDic[0].mMagicDragonID;
            }
            return 0;
        }
    }
}
