/*
 * Builds a formation from a server push and parses the different shapes of its slot payload. For
 * SLG formations the constructor reads the id, slot info and server state, then fills the slots
 * through HandlerFormationQuequeInfo. For an army that is not idle, it also builds a MapArmyData,
 * registers it with MapModel and pushes it locally to the map. Level formations use id 0 and the
 * PVE parser, whose slots hold bare role uids.
 */
using System;
using HonorCore.Net.Erl;
using HonorCore;
using UnityEngine;
using DG.Tweening;
using HonorCore.Config;
using Object = UnityEngine.Object;
using HonorFore.App;

namespace GameLib
{
    public partial class FormationData
    {
        /// <summary>创建部队信息</summary>
        public FormationData(ErlArray array, ShowFormationType formationType, bool updateArmament = true, bool updateAutoSupply = false)
        {
            //把阵型类型赋值给实例
            _type = formationType;
            switch (_type)
            {
                case ShowFormationType.SlgFormation:
                    id = StringUtils.Str2Long(array.Value[0].GetValueString());
                    // An id above the number of formation configs is logged, and construction
                    // stops there, before any slot is filled.
                    if(id > ConfigManager.Instance.GetConfigCount<FormationConfig>())
                    {
                        Log.Error("此帐号后台配置阵型数大于配置数:" + id);
                        return;
                    }
                    // Array layout: 0 id, 1 slot info, 2 server state, 3 start position, 4 end
                    // position, 5 base speed, 6 start time, 7 end time, 8 speed items used, 9 end
                    // type, 10 end info, 12 bear, and optionally 13 transport count.
                    ErlArray positionArr = array.Value[1] as ErlArray;
                    FormationServerState lState = (FormationServerState)StringUtils.Str2Int(array.Value[2].GetValueString());
                    m_currentState = FormationManager.Instance.ServerStateToFormationState(lState);

                    HandlerFormationQuequeInfo(positionArr, updateArmament, true, updateAutoSupply);

                    // An idle formation gets no map army.
                    if (m_currentState == FormationState.Idle)
                    {
                        return;
                    }
                    MapArmyData cArmyData = new MapArmyData();
                    cArmyData.userUid = PlayerModel.Inst.Uid;
                    cArmyData.userIconid = PlayerModel.Inst.IconId;
                    cArmyData.armySid = (int)this.id;
                    cArmyData.ServerState = lState;
                    if (FormationState.HelpDefense == cArmyData.State || FormationState.Mapcity_Defense == cArmyData.State) //守城
                    {
                        // Defending armies start at the player's city with no end time (-1); base
                        // speed is not read for them.
                        cArmyData.startPos = MapModel.Instance.myCityMapPos;
                        cArmyData.originalEndPos = MapUtils.StrToUV(array.Value[4].GetValueString());

                        cArmyData.startTime = StringUtils.Str2Int(array.Value[6].GetValueString());
                        cArmyData.endTime = -1;
                        cArmyData.UseSpeedItemCount = 0;

                    }
                    else if (FormationState.Garrison == cArmyData.State)//驻守
                    {
                        // A garrison stays at the player's city, so both ends are the city
                        // position.
                        cArmyData.startPos = MapModel.Instance.myCityMapPos;
                        cArmyData.originalEndPos = MapModel.Instance.myCityMapPos;
                        cArmyData.startTime = StringUtils.Str2Int(array.Value[6].GetValueString());
                        cArmyData.endTime = -1;
                        cArmyData.UseSpeedItemCount = 0;
                    }
                    else
                    {
                        cArmyData.startPos = MapUtils.StrToUV(array.Value[3].GetValueString());
                        cArmyData.originalEndPos = MapUtils.StrToUV(array.Value[4].GetValueString());
                        cArmyData.BaseSpeed = StringUtils.Str2Int(array.Value[5].GetValueString());
                        cArmyData.startTime = StringUtils.Str2Int(array.Value[6].GetValueString());
                        cArmyData.endTime = StringUtils.Str2Int(array.Value[7].GetValueString());
                        cArmyData.UseSpeedItemCount = StringUtils.Str2Int(array.Value[8].GetValueString());
                    }
                    cArmyData.endPosype = (MapInfoType)StringUtils.Str2Int(array.Value[9].GetValueString());
                    cArmyData.endPosInfo = StringUtils.Str2Long(array.Value[10].GetValueString());
                    cArmyData.bear = StringUtils.Str2Int(array.Value[12].GetValueString());


                    // The transport count is present only when the array has at least 14 elements,
                    // and it is kept only for a transport army.
                    if (array.Value.Length >= 14)
                    {
                        int transportNum = StringUtils.Str2Int(array.Value[13].GetValueString());
                        if (FormationState.TransPort == cArmyData.State)
                        {
                            this.TransportSolderNum = transportNum;
                        }
                    }
                    // For an army marching back, start and end are swapped, so it moves from the
                    // target toward its origin.
                    if (cArmyData.State == FormationState.March_GoBack)
                    {
                        Vector2 oldStartPos = cArmyData.startPos;
                        cArmyData.startPos = cArmyData.originalEndPos;
                        cArmyData.originalEndPos = oldStartPos;
                    }
                    // endPos starts equal to the original end before the army is handed to the
                    // map.
                    cArmyData.endPos = cArmyData.originalEndPos;
                    MapModel.Instance.UpdataMapArmyData(cArmyData);
                    MapNet.LocalPushGorArmy(cArmyData);
                    break;
                case ShowFormationType.LevelFormation:
                    id = 0;
                    PveHandlerFormationQuequeInfo(array);
                    break;
            }
        }
        public bool GetToBallteByIndex(int _index)
        {
            // The dragon slot at index formationHeroMaxCount counts as set when a dragon id is
            // assigned; any other index counts as set when its slot holds a role.
            if (_index == formationHeroMaxCount)
            {
                return mMagicDragonID != 0;
            }
            else
            {
                return PositionDataArray[_index].roleData != null;
            }
        }

        /// <summary>
        /// Takes the slot array itself rather than a wrapper, and records SLG placement on each
        /// role. The dragon, state and other fields are left unchanged.
        /// </summary>
        public void HandlerFormationSimple(ErlArray array)
        {
            if (array == null || array.Value.Length == 0)
            {
                return;
            }

            m_roleDataList.Clear();
            int index = 0;

            ErlArray positionArr = array;

            for (int i = 0; i < positionArr.Value.Length; i++)
            {
                ErlArray roleInfo = positionArr.Value[i] as ErlArray;

                long uid = StringUtils.Str2Long(roleInfo.Value[0].GetValueString());
                int soldeirerCount = StringUtils.Str2Int(roleInfo.Value[1].GetValueString());

                if (uid.Equals(0) && soldeirerCount.Equals(0))
                {
                    FormationConfig configData = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(id);
                    PositionDataArray[i] = new PositionData() { State = PlayerModel.Inst.Lv < configData.PositionLv[i] ? -1 : 0, Index = i };
                }
                else
                {
                    RoleData role = BagManager.Inst.GetRoleDataByUid(uid.ToString());
                    if (role == null)
                    {
                        HonorCore.Log.Warning("The role in formation is not exist, roleUid: " + uid + "   formationId :" + id);
                        continue;
                    }
                    role.CurrentSoldierCount = soldeirerCount;
                    role.CurrentFormationIndex = id;
                    role.CurrentPositionIndex = i;

                    PositionDataArray[i] = new PositionData() { State = 1, roleData = role, Index = i };
                    m_roleDataList.Add(role);
                }
            }
            for (int j = positionArr.Value.Length; j < formationHeroMaxCount + 1; j++)
            {
                FormationConfig configData = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(id);
                PositionDataArray[j] = new PositionData() { State = PlayerModel.Inst.Lv < configData.PositionLv[j] ? -1 : 0, Index = j };
            }
        }

        /// <summary>
        /// Wrapper layout: 0 slots, 1 dragon id, 4 auto-supply flag, 5 group id; elements 2 and 3
        /// are skipped.
        /// </summary>
        public void HandlerFormationQuequeInfo(ErlArray array, bool updateArmament, bool updateWoundedSoldierCount, bool updateAutoSupply)
        {
            if (array == null || array.Value.Length == 0)
            {
                return;
            }

            m_roleDataList.Clear();
            int index = 0;
            ErlArray positionArr = array.Value[index++] as ErlArray;

            for (int i = 0; i < positionArr.Value.Length; i++)
            {
                ErlArray roleInfo = positionArr.Value[i] as ErlArray;

                long uid = StringUtils.Str2Long(roleInfo.Value[0].GetValueString());
                int soldeirerCount = StringUtils.Str2Int(roleInfo.Value[1].GetValueString());

                if (uid.Equals(0) && soldeirerCount.Equals(0))
                {
                    FormationConfig configData = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(id);
                    PositionDataArray[i] = new PositionData() { State = PlayerModel.Inst.Lv < configData.PositionLv[i] ? -1 : 0, Index = i };
                }
                else
                {
                    RoleData role = BagManager.Inst.GetRoleDataByUid(uid.ToString());
                    if (role == null)
                    {
                        HonorCore.Log.Warning("The role in formation is not exist, roleUid: " + uid + "   formationId :" + id);
                        continue;
                    }
                    role.CurrentSoldierCount = soldeirerCount;
                    role.CurrentFormationIndex = id;
                    role.CurrentPositionIndex = i;

                    PositionDataArray[i] = new PositionData() { State = 1, roleData = role, Index = i };
                    m_roleDataList.Add(role);
                }
            }
            for (int j = positionArr.Value.Length; j < formationHeroMaxCount + 1; j++)
            {
                FormationConfig configData = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(id);
                PositionDataArray[j] = new PositionData() { State = PlayerModel.Inst.Lv < configData.PositionLv[j] ? -1 : 0, Index = j };
            }

            // The dragon field is stepped past whether or not updateArmament reads it.
            if (updateArmament)
            {
                this.mMagicDragonID = StringUtils.Str2Int(array.Value[index].GetValueString());
            }
            index++;
            index++;

            //右下角容纳士兵信息不需要更新
            index++;

            // The group id is read from the fixed element 5, not through the running index.
            mGroupID = StringUtils.ToLong(array.Value[5].GetValueString());

            // The auto-supply flag is read at the running index.
            if (updateAutoSupply)
            {
                // index is 4 here, so the flag comes from element 4, and a value of 1 means on.
                IsAutoSupply = (StringUtils.Str2Int(array.Value[index++].GetValueString()) == 1);
            }

            // An unlocked formation left with no roles becomes NotEdited.
            CheckAndUpdateNotEdited();
        }

        /// <summary>
        /// Layout: 0 slot array of role uids, 1 dragon id, 2 group id.
        /// </summary>
        public void PveHandlerFormationQuequeInfo(ErlArray array)
        {
            if (array == null || array.Value.Length == 0)
            {
                return;
            }

            m_roleDataList.Clear();
            int index = 0;
            //括号：7位置数据 数组里的每个元素下标与阵位位置一致
            ErlArray positionArr = array.Value[index++] as ErlArray;

            for (int i = 0; i < positionArr.Value.Length; i++)
            {
                //服务器数值
                long roleUid = StringUtils.Str2Long(positionArr.Value[i].GetValueString());
                // A zero uid marks an open slot with no level check; level locks apply only to
                // slots past the server array.
                if (roleUid.Equals(0))
                {
                    PositionDataArray[i] = new PositionData() { State = 0, Index = i };
                }
                else
                {
                    RoleData role = BagManager.Inst.GetRoleDataByUid(roleUid.ToString());
                    // A uid missing from the bag is logged and skipped, so that slot keeps its
                    // previous PositionData.
                    if (role == null)
                    {
                        HonorCore.Log.Warning("The role in formation is not exist, roleUid: " + roleUid + "   formationId :" + this.id);
                        continue;
                    }
                    else
                    {
                        role.InPveFormation = true;
                        role.CurrentPvePositionIndex = i;
                    }
                    //配置表初始化时将role和position联系起来
                    PositionDataArray[i] = new PositionData() { State = 1, roleData = role, Index = i };//对号头像
                    m_roleDataList.Add(role);
                }
            }
            for (int j = positionArr.Value.Length; j < formationHeroMaxCount + 1; j++)
            {
                // this.id is 0 for level formations, so config 0 supplies the level requirements.
                FormationConfig configData = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(this.id);
                PositionDataArray[j] = new PositionData() { State = PlayerModel.Inst.Lv < configData.PositionLv[j] ? -1 : 0, Index = j };//加号头像
            }

            this.mMagicDragonID = StringUtils.Str2Int(array.Value[index++].GetValueString());//魔龙
            mGroupID = StringUtils.ToLong(array.Value[index++].GetValueString());
        }


    }
}
