/*
 * Builds a formation's slots from config at construction, and applies server updates for a
 * garrison formation and for queue info, which is split into a slot part and a wounded part.
 */
using System;
using HonorCore.Net.Erl;
using HonorCore;
using UnityEngine;
using HonorCore.Config;
using HonorFore.App;
using Object = UnityEngine.Object;

namespace GameLib
{
    public partial class FormationData
    {
        /// <summary>
        /// The hero cap comes from the player's current battle role number, so it follows player
        /// progress rather than being stored.
        /// </summary>
        public static int maxInFormationCount
        {
            get
            {
                return PlayerModel.Inst.BattleRoleNum();
            }
        }
        /// <summary>
        /// 将阵型逻辑统一
        /// </summary>
		public FormationData(long id)
        {
            this.id = id;
            // All 17 entries are created here, each locked (-1) or open (0) by comparing the
            // player's level with the config's PositionLv. Later code relies on no slot being
            // null.
            for (int i = 0; i < formationHeroMaxCount + 1; i++)
            {
                //解锁条件
                FormationConfig configData = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(id);
                PositionDataArray[i] = new PositionData() { State = PlayerModel.Inst.Lv < configData.PositionLv[i] ? -1 : 0, Index = i };
            }
        }
        /// <summary>
        /// 更新阵型数据（驻守阵型）
        /// </summary>
        public void UpdateFormationData(ErlArray _erl)
        {
            if (_erl == null || _erl.Value.Length == 0)
                return;


            m_roleDataList.Clear();
            int index = 0;

            // Layout: element 0 is the slot array, element 1 the dragon id and element 2 the
            // server state, read in that order through the running index.
            ErlArray positionArr = _erl.Value[index++] as ErlArray;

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
            // Slots beyond the server array are reset to their level-based locked or open state.
            for (int j = positionArr.Value.Length; j < formationHeroMaxCount + 1; j++)
            {
                FormationConfig configData = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(id);
                PositionDataArray[j] = new PositionData() { State = PlayerModel.Inst.Lv < configData.PositionLv[j] ? -1 : 0, Index = j };
            }

            this.mMagicDragonID = StringUtils.Str2Int(_erl.Value[index++].GetValueString());

            FormationServerState lState = (FormationServerState)StringUtils.Str2Int(_erl.Value[index++].GetValueString());
            this.m_currentState = FormationManager.Instance.ServerStateToFormationState(lState);

            // Once the formation is back to Idle, the team whose group id is this formation's id
            // is removed.
            if (this.m_currentState == FormationState.Idle)
            {
                TeamMangement.Instance.RemoveTeamByGid(id.ToString(), LeaveType.Leave_04, false);
            }
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationDataUpdate);
        }

        public void HandlerFormationQuequeInfo(ErlArray array, bool _IsLocal)
        {
            if (array == null || array.Value.Length == 0)
            {
                return;
            }

            // Element 0 holds the slot data and element 3 the per-slot wounded counts. The slot
            // handler must run first, because the wounded handler reads the slot indexes it sets.
            ErlArray preArray = array.Value[0] as ErlArray;
            HandlerFormationSoldierAndWeapon(preArray);

            ErlArray arr = array.Value[3] as ErlArray;
            HandlerWoundedSoldierAndWeapon(arr, _IsLocal);
        }




    }
}
