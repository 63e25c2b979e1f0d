/*
 * Holds the view of another player's marching team. The constructor sets identity, and
 * InitFormationData later fills the level, fight value, heroes per slot and dragon from a server
 * ErlArray, marking the data as loaded. Soldier and load totals are summed over the slot heroes on
 * every read. UpdateState dispatches global events only when the state actually changes. Dragon
 * data is built from config on first read and then kept.
 */
using System.Collections.Generic;
using HonorCore;
using HonorCore.Net.Erl;
using HonorCore.Config;
using HonorFore.App;


namespace GameLib
{
    public class OtherFormationData
    {
        private string m_nRoleUid;
        private int m_nTeamId;
        private string m_nPlayerName;
        private FormationState m_nCurState;
        private int m_nFightValue;
        private int m_nLv;
        private long m_MagicDragonSid;
        /// <summary>
        /// 仙灵等级
        /// </summary>
        private int m_DragonLv;
        private MagicDragonData m_DragonData;

        /// <summary>
        /// False until InitFormationData has run, so callers can tell a constructor-only team from
        /// one with server data.
        /// </summary>
        private bool m_bIfGetData;
        /// <summary>
        /// 用于判断此队伍是否需要刷新数据
        /// </summary>
        public bool needRefresh = false;

        #region Properties

        // 角色Uid
        public string RoleUid
        {
            get
            {
                return m_nRoleUid;
            }
        }

        // 所属队伍的id
        public int TeamId
        {
            get
            {
                return m_nTeamId;
            }
        }
        // 所属角色名字
        public string PlayerName
        {
            get
            {
                return m_nPlayerName;
            }
        }
        // 队伍当前行军状态
        public FormationState CurrentState
        {
            get
            {
                return m_nCurState;
            }
        }
        // 队伍总战力
        public int FightValue
        {
            get
            {
                return m_nFightValue;
            }
        }

        public int AllSoliderCount
        {
            get
            {
                // Sums CurrentSoldierCount over every slot on each read, with no caching. For
                // example, heroes with 300 and 200 soldiers give 500, and an empty list gives 0.
                int nCount = 0;

                List<int> listKey = new List<int>(m_nRoleList.Keys);
                for (int i = 0; i < listKey.Count; i++)
                {
                    nCount += m_nRoleList[listKey[i]].CurrentSoldierCount;
                }
                return nCount;
            }
        }

        /// <summary>
        ///玩家等级
        /// </summary>
        /// <value>The lv.</value>
        public int Lv
        {
            get { return m_nLv; }
        }
        // 角色数据
        public Dictionary<int, RoleSimpleData> RoleList
        {
            get
            {
                return m_nRoleList;
            }
        }

        /// <summary>
        /// 是否已经获取到战斗数据
        /// </summary>
        /// <value><c>true</c> if if get data; otherwise, <c>false</c>.</value>
        public bool IfGetData
        {
            get
            {
                return m_bIfGetData;
            }
        }

        #endregion

        /// <summary>
        /// Keyed by the slot index from the server data, not by role id.
        /// </summary>
        private Dictionary<int, RoleSimpleData> m_nRoleList = new Dictionary<int, RoleSimpleData>();

        /// <summary>
        /// OtherFormationData
        /// </summary>
        /// <param name="roleUid">角色uid</param>
        /// <param name="roleName">角色名字</param>
        /// <param name="teamId">角色队伍Id</param>
        /// <param name="fightValue">战力值</param>
        public OtherFormationData(string roleUid, string roleName, int teamId, int fightValue = 0)
        {
            m_nRoleUid = roleUid;
            m_nPlayerName = roleName;
            m_nTeamId = teamId;
            m_nFightValue = fightValue;
            // New teams start as Garrison. A later UpdateState(Garrison) therefore dispatches no
            // events.
            m_nCurState = FormationState.Garrison;
        }
        /// <summary>
        /// 初始化队伍数据
        /// </summary>
        /// <param name="data">Data.</param>
        public void InitFormationData(ErlArray data)
        {
            // cindex steps through the fields in a fixed order: name, level, fight value, role
            // array, dragon sid, dragon level. The reads must stay in the order the server sends
            // them.
            int cindex = 0;
            m_nPlayerName = data.Value[cindex++].GetValueString();
            //玩家等级
            m_nLv = StringUtils.Str2Int(data.Value[cindex++].GetValueString());
            m_nFightValue = StringUtils.Str2Int(data.Value[cindex++].GetValueString());
            ErlArray roleArray = data.Value[cindex++] as ErlArray;
            m_nRoleList.Clear();
            for (int i = 0; i < roleArray.Value.Length;i++)
            {
                ErlArray roleInfo = roleArray.Value[i] as ErlArray;
                // In each role entry, element 0 is the slot index and element 1 is the role id.
                // InitOtherRoleData reads the rest of the entry.
                int roleIndex = StringUtils.Str2Int(roleInfo.Value[0].GetValueString());                
                int roleId = StringUtils.Str2Int(roleInfo.Value[1].GetValueString());
                RoleSimpleData roleData = new RoleSimpleData(roleId, null, 1, -1);
                roleData.InitOtherRoleData(roleInfo);
                // A repeated slot index overwrites the earlier hero. The list is cleared first, so
                // slots from an earlier call that the new data lacks do not remain.
                m_nRoleList[roleIndex] = roleData;
            }
            m_MagicDragonSid = StringUtils.Str2Long(data.Value[cindex++].GetValueString());
            m_DragonLv = StringUtils.Str2Int(data.Value[cindex++].GetValueString());
            // Set only after every field has parsed, and needRefresh is cleared at the same point.
            m_bIfGetData = true;
            needRefresh = false;
        }
        /// <summary>
        /// 更新队伍状态
        /// </summary>
        public void UpdateState(FormationState state)
        {
            // If the state is unchanged, nothing happens, so repeated updates with the same state
            // raise no events.
            if (state != m_nCurState)
            {
                m_nCurState = state;
                // Both global events fire after the new state is stored, so listeners already see
                // it through CurrentState.
                Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate);
                //特殊处理
                HonorFore.App.AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);   
            }
        }
        /// <summary>
        /// 获取队伍负荷
        /// </summary>
        /// <returns>The bear load.</returns>
        public int GetBearLoad()
        {

            // Works like AllSoliderCount but sums BearLoad. For example, loads of 120 and 80 give
            // 200.
            int nCount = 0;

            List<int> listKey = new List<int>(m_nRoleList.Keys);
            for (int i = 0; i < listKey.Count; i++)
            {
                nCount += m_nRoleList[listKey[i]].BearLoad;
            }
            return nCount;

        }

        /// <summary>
        ///神龙数据
        /// </summary>
        /// <value>The dragon data.</value>
        public MagicDragonData DragonData {
            get { 
                // Built lazily. Once m_DragonData is set, later reads return it unchanged, even if
                // InitFormationData has run again since.
                if (m_DragonData == null) {
                    // A dragon sid of 0 returns null without building anything. A missing config
                    // also returns null. In both cases nothing is stored, so the next read tries
                    // again.
                    if (m_MagicDragonSid == 0) {

                        return null;                    
				} else {
                        MagicDragonConfig data = ConfigManager.Instance.GetConfigFromDic<MagicDragonConfig> (m_MagicDragonSid);
                        if (data == null) {
                           
                            return null;
                        }
                        m_DragonData = new MagicDragonData(m_MagicDragonSid, m_DragonLv,data);
                    }
                }
                return m_DragonData;
            }
        }


        /// <summary>
        /// 队伍位置是否有角色
        /// </summary>
        public bool IsPositionNull(int index) 
        {
            // Returns true when the slot holds a hero and false when it is empty.
            return m_nRoleList.ContainsKey(index);
        }


    }
}
