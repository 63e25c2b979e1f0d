/*
 * Holds the barracks' soldier counts and level configs, and derives capacity and totals from them.
 * The constructor loads every DrillGroundConfig into m_nConfig. GetConfigByLv picks one by level
 * id and caches the current level's entry; GetSoldierStorageLimit reads countLimit from it and can
 * scale it by attribute bonuses and a linked role percent. InitData sets the idle and formation
 * counts, and UseIdleSoldierForFormation moves soldiers between them and fires OnSoilderUpdate.
 * UseSoldierCount, TotalSoldierCount and BarracksSurplusCapacity are computed on every read and
 * pull wounded and transport counts from the invalides and war hall models.
 */
using LitJson;
using System.Collections.Generic;
using System.Linq;
using HonorCore;
using HonorCore.Config;

namespace GameLib
{
    //营房的数据结构
    class DrillGroundData : BuildingItemData
    {

        /// <summary>
        /// Not clamped, unlike cardUseCount; only UseIdleSoldierForFormation refuses to take it
        /// below zero.
        /// </summary>
        public int IdleSoldierCount { get; set; }//兵营中显示的可用兵数量  

        private int _cardUseCount;//编入阵型中的兵数量  
        public int cardUseCount
        {
            get { return _cardUseCount; }
            set
            {
                _cardUseCount = value;
                // Negative values are stored as 0, so subtracting more than the current count
                // leaves 0 rather than a negative number.
                if (_cardUseCount < 0)
                {
                    _cardUseCount = 0;
                }
            }
        }//编入阵型中的兵数量   

        private List<DrillGroundConfig> m_nConfig = new List<DrillGroundConfig>();

        public DrillGroundData(long sid)
            : base(sid)
        {            
            // Fills m_nConfig from ConfigManager; GetConfigByLv uses its Count as the upper bound
            // for levels.
            ConfigManager.Instance.GetConfigDic<DrillGroundConfig>(m_nConfig);
        }

        //获取给定等级下的配置
        public DrillGroundConfig GetConfigByLv(int lv = -1)
        {
            // A negative lv, including the default -1, means the building's current level. A level
            // at or above the config count is lowered to Count - 1, e.g. with 10 configs a request
            // for level 12 looks up id 9.
            if (lv < 0)
            {
                lv = LV;
            }
            if (lv >= m_nConfig.Count)
            {
                lv = m_nConfig.Count - 1;
            }
            // Only the current level's config is cached in nowLvConfig. It is fetched again when
            // its id no longer matches, such as after a level change; other levels search the list
            // on every call.
            if (LV == lv)
            {
                if (nowLvConfig == null || nowLvConfig.id != lv)
                {
                    nowLvConfig = _GetConfigById(lv);
                }

                return nowLvConfig;
            }
            else
            {
                return _GetConfigById(lv);
            }
        }

        private DrillGroundConfig nowLvConfig;
        private DrillGroundConfig _GetConfigById(int lv)
        {
            for (int i = 0; i < m_nConfig.Count; i++)
            {
                if (m_nConfig[i].id == lv)
                {
                    return m_nConfig[i];
                }
            }

            // Returns null when no config has this id.
            return null;
        }

        /// <summary>
        /// 放入兵到阵型
        /// </summary>
        public void UseIdleSoldierForFormation(int Num)
        {

            // A request larger than the idle count logs an error and changes nothing; otherwise
            // the soldiers move from idle to formation.
            if (IdleSoldierCount - Num < 0)
            {
                Log.Error("当前兵量不足");
                return;
            }
            IdleSoldierCount -= Num;
            cardUseCount += Num;
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnSoilderUpdate);
        }

        //获取总的兵力存储上限
        public int GetSoldierStorageLimit(int lv, bool isShowAttr)
        {
            int value = GetConfigByLv(lv).countLimit;

            if (isShowAttr)
            {
                //在计算军营基本属性的情况下，需要检查科技影响的属性
                List<AddAttrType> attrTypes = new List<AddAttrType>();
                attrTypes.Add(AddAttrType.SociatyArmy_Solder_Storage);
                attrTypes.Add(AddAttrType.DrillGround_MaxNum);
                // The base limit goes through the attribute model with both attribute types, and
                // the result is truncated to int.
                value = (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence((double)value, attrTypes);

                //检查是否需要加成(军团国王角色效果加成)
                double percent = GetLinkRoleAddSpeedPercent();
                // The small threshold skips the multiplication for a zero or near-zero percentage.
                // Example: value 1000 and percent 0.1 give (int)(1000 * 1.1) = 1100.
                if (percent > 0.00001)
                {
                    value = (int)(value * (1 + percent));
                }
            }

            return value;
        }

        /// <summary>
        /// 获取营房当前的容量
        /// </summary>
        public int CurrentSolderMaxStorage
        {
            get {return GetSoldierStorageLimit(LV, true);}
        }

        //初始化军队中士兵数量
        public void InitData(int _idleSoldier, int _cardUseCount)
        {
            IdleSoldierCount = _idleSoldier;
            cardUseCount = _cardUseCount;
        }

        /// <summary>
        /// 使用兵力总数=编入阵型+伤兵+运兵
        /// </summary>
        public int UseSoldierCount
        {
            get
            {
                int num = 0;
                num = cardUseCount + InvalidesModel.Inst.Data.NowWoundedCount + WarHallModel.Inst.Data.TransportTotalNum;
                return num;
            }
        }

        /// <summary>
        /// 总的士兵数量
        /// </summary>
        public int TotalSoldierCount
        {
            get
            {
                return UseSoldierCount + IdleSoldierCount;
            }
        }


        /// <summary>
        /// 营房 剩余容量
        /// </summary>
        public int BarracksSurplusCapacity
        {
            get
            {
                // Clamped at 0 when the total exceeds capacity, e.g. capacity 500 with 520
                // soldiers gives 0, not -20.
                int num = CurrentSolderMaxStorage - TotalSoldierCount;
                if (num < 0) { num = 0; }
                return num;
            }
        }
    }
}
