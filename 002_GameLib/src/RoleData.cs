/*
 * Keeps one hero's state (config, level and experience, stage and stage cells, star and lit star
 * cells, equipment, skills, soldier) and turns it into displayed attributes, two combat power
 * figures, a score, and the item lists returned by resolve or rebirth. Attributes live in
 * per-source dictionaries keyed by PropType: InitPropDic creates every key once, and each
 * OnUpdate* method zeroes its own dictionary and refills it from configs and singleton models.
 * OnUpdateProp picks which sources to refresh by PropModelType and then always recomputes
 * m_fighting and m_formationFighting. The public getters combine base config value plus level
 * growth, the fixed sum from GetFixedPropValue and a 1 + GetAllPercentValue multiplier; the
 * _Battle getters also add the formation-dependent magic dragon and hero palace dictionaries. The
 * setters for Exp, Stage, Star and StarActionNumber trigger those refreshes and dispatch global
 * events, so config tables and the singleton models must be ready first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HonorCore.Net.Erl;
using HonorCore.Enent;
using HonorFore.App;
using HonorCore.Config;
using BattleSystem;

namespace GameLib
{
    /// <summary>
    /// 角色数据
    /// </summary>
    public class RoleData : ItemData
    {
        #region[基础配置]
        /// <summary>
        /// 角色基础配置
        /// </summary>
        public RoleConfig baseConfig
        {
            get
            {
                // Loaded on first access by this item's sid and cached. If the lookup returns
                // null, nothing is cached and the lookup repeats on every read.
                if (mBaseConfig == null)
                {
                    mBaseConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RoleConfig>(sid);
                }
                return mBaseConfig;
            }
        }
        public int BearLoad
        {
            get
            {
                // int.Parse throws if the global definition is not a plain integer. Load counts
                // healthy and injured soldiers together, then casts to int, which truncates.
                // Example: 100 healthy + 20 injured, coefficient 5, multiplier 1.1 gives 120 * 5 *
                // 1.1 = 660.
                int coeff = int.Parse(GameUtils.GetGlobalDef(GlobalDef.BearLoadInCoefficient));
                int load = (int)((m_currentSoldierCount + CurrentInjureSoldierCount) * coeff * AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(1, AddAttrType.ArmyAttr_Burden));
                return load;
            }
        }

        /// <summary>
        /// 关联的建筑
        /// </summary>
        public BuildingItemData LinkBuildingItemData
        {
            get { return m_linkBuildingItemData; }
            set 
            {
                // The new value is stored before the comparison, and the comparison is by
                // reference. Assigning the same building instance again is silent; any other
                // assignment, null included, dispatches LinkBuildingItemDataUpdate with this role.
                BuildingItemData tmp = m_linkBuildingItemData;
                m_linkBuildingItemData = value;
                if (tmp == m_linkBuildingItemData)
                {
                    return;
                }
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.LinkBuildingItemDataUpdate, this);
            }
        }

        /// <summary>
        /// 是否在阵容中
        /// </summary>
        public bool IsInFormation
        {
            get
            {
                // Index 0 means "no formation", so any non-zero index, negative included, counts
                // as being in a formation.
                return !CurrentFormationIndex.Equals(0);
            }
        }

        /// <summary>
        /// 能否升星的 SortIndex 
        /// </summary>
        public int CanRiseStarSortIndex
        {
            get
            {
                // Gives 0 to heroes that pass CanRiseStar and 1 to the rest, so an ascending order
                // on this value lists them first. CanRiseStar is called with logging on, so each
                // read may write log lines.
                if (CanRiseStar(true))
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// 能否升阶的 SortIndex 
        /// </summary>
        public int CanRiseStageSortIndex
        {
            get
            {
                // Same 0/1 scheme as CanRiseStarSortIndex, driven by CanOneKeyRiseStage with
                // logging enabled.
                if (CanOneKeyRiseStage(true))
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// 当前处于第几个阵容
        /// </summary>
        public long CurrentFormationIndex
        {
            get { return m_currentFormationIndex; }
            set 
            {
                long tmp = m_currentFormationIndex;
                m_currentFormationIndex = value; 
            }
        }

        /// <summary>
		/// 是否存在于PVE阵容中
		/// </summary>
		public bool InPveFormation 
		{ 
            get
            {
                // The stored flag short-circuits the check. Otherwise formation 0 is scanned, and
                // a match is by sid, not uid, so any instance of the same hero in that formation
                // counts. FormationDic must contain key 0, or the indexer throws.
                if (_inPveFormation)
                { return true; }
                for (int i = 0; i < FormationManager.Instance.FormationDic[0].PositionDataArray.Length; i++)
                {
                    if (FormationManager.Instance.FormationDic[0].PositionDataArray[i].roleData != null
                        && FormationManager.Instance.FormationDic[0].PositionDataArray[i].roleData.sid == sid)
                    {
                        return true;
                    }
                }
                return false;
            }
            set
            {
                // Only the flag is stored. Setting false does not hide a hero the scan of
                // formation 0 would still find.
                _inPveFormation = value;
            }
        }

        #endregion

        #region[最终属性集合]
        /// <summary>
        /// 基础属性
        /// </summary>
        public Dictionary<PropType, double> PropBaseDic
        {
            // These getters hand out the live dictionaries. Writing to them changes what
            // GetFixedPropValue and the attribute getters read, until the matching OnUpdate*
            // method zeroes and refills them.
            get { return m_propBaseDic; }
        }
        /// <summary>
        /// 等级属性
        /// </summary>
        public Dictionary<PropType, double> PropLevelDic
        {
            get { return m_propLevelDic; }
        }
        /// <summary>
        /// 装备属性
        /// </summary>
        public Dictionary<PropType, double> PropEquipmentDic
        {
            get { return m_propEquipmentDic; }
        }
        /// <summary>
        /// 阶级属性
        /// </summary>
        public Dictionary<PropType, double> PropStageDic
        {
            get { return m_propStageDic; }
        }
        /// <summary>
        /// 升星属性
        /// </summary>
        public Dictionary<PropType, double> PropStarDic
        {
            get { return m_propStarDic; }
        }
        /// <summary>
        /// 其他属性
        /// </summary>
        public Dictionary<PropType, double> PropOtherAttrDic
        {
            get { return m_propOtherAttrDic; }
        }
        /// <summary>
        /// 公会科技属性
        /// </summary>
        public Dictionary<PropType, double> PropSociatyTecDic
        {
            get { return m_propSociatyTecDic; }
        }
        /// <summary>
        /// 点将影响的值
        /// </summary>
        public Dictionary<PropType, double> PropMagicDragonDic
        {
            get { return m_propMagicDragonDic; }
        }
      
        /// <summary>
        /// 兵种属性修改
        /// </summary>
        public Dictionary<PropType, double> PropSoldierDic
        {
            get { return m_propSoldierDic; }
        }

        /// <summary>
        /// 官衔属性Mark
        /// </summary>
        public Dictionary<PropType, double> PropOfficialDic
        {
            get { return m_propOfficialDic; }
        }

        /// <summary>
        /// 点将影响的值加成比例 
        /// </summary>
        public Dictionary<PropType, double> PropMagicDragonPercentDic
        {
            get { return m_propMagicDragonPercentDic; }
        }
        /// <summary>
        /// 战争模拟器点将影响属性(带点将头衔的可以加成)
        /// </summary>
        public Dictionary<PropType, double> PropMagicDragonBattleDic
        {
            get { return m_propMagicDragonBattleDic; }
        }

        /// <summary>
        /// 战争模拟器点将影响比例属性(带点将头衔的可以加成)
        /// </summary>
        public Dictionary<PropType, double> PropMagicDragonBattlePercentDic
        {
            get { return m_propMagicDragonBattlePercentDic; }
        }

        /// <summary>
        /// 名将殿影响比例属性
        /// </summary>
        public Dictionary<PropType, double> PropHeroPalacePercentDic
        {
            get { return m_propHeroPalacePercentDic; }
        }

        #endregion

        #region[数据]
        /// <summary>
        /// 升阶技能列表
        /// </summary>
        List<long> m_stageCellList = new List<long>();
        /// <summary>
        /// 等级
        /// </summary>
        int m_Lv = 1;
        /// <summary>
        /// 战斗力
        /// </summary>
        int m_fighting = -1;
        /// <summary>
        /// 防守阵容战斗力
        /// </summary>
        int m_formationFighting = -1;
        /// <summary>
        /// 防守阵容战斗力PVE
        /// </summary>
        int m_formationPVEFighting = -1;
        /// <summary>
        /// 已穿戴装备列表
        /// </summary>
        public List<long[]> EquipList = new List<long[]>();

        /// <summary>
        /// Tag pair passed to MagicDragonModel when the magic dragon dictionaries are filled. It is
        /// filled only by the ErlArray constructor, with "camp" + heroRace and "type" +
        /// commanderType; the other two constructors leave both entries null.
        /// </summary>
        string[] addTag = new string[2];

        #endregion

        #region[构造与数据反序列化]
        /// <summary>
        /// 初始化角色数据
        /// </summary>
        public RoleData(long sid, int stage, int star, string uid = null, int level = 1, int fight = 0)
            : base(sid, uid, star)
        {
            // The stack count is forced to 1 whatever the base class received.
            this.count = 1;
            Regist();
            // Stage and star are written to the fields directly, not through the Stage and Star
            // setters, so no OnUpdateProp call or RiseStage/RiseStar event fires during
            // construction. A star of 0 makes the Star getter fall back to originalStar.
            m_stage = stage;
            m_star = star;
            m_Lv = level;
            // Must run before OnUpdateLevel and InitFight, which index the dictionaries it
            // creates; reading a missing key would throw.
            InitPropDic();

            // One SkillData per configured skill, each starting at level 1 with a 1-based slot
            // index (i + 1). Later code matches skill levels to slots by this array position.
            mSkillDatas = new SkillData[this.baseConfig.skills.Length];
            for (int i = 0; i < baseConfig.skills.Length; i++)
            {
                mSkillDatas[i] = new SkillData(this.sid, baseConfig.skills[i], 1, i + 1);
            }
            // Fills the level dictionary from growth arrays indexed by Star - 1, so the star must
            // be at least 1 and within those arrays.
            OnUpdateLevel();
            // After this call m_fighting is no longer -1. The Fighting getter therefore returns
            // this rough estimate instead of triggering a full OnUpdateProp, until something else
            // calls OnUpdateProp.
            InitFight();
        }

        /// <summary>
        /// 初始化基础数据
        /// </summary>
        public RoleData(long sid, string uid = null, int count = 1, int fighting = -1)
            : base(sid, uid, count)
        {
            // As in the other constructor, count is forced to 1 after the base call. m_stage and
            // m_star stay 0, so Stage and Star resolve to the config's original values on first
            // read.
            this.count = 1;
            m_Lv = 1;
            Regist();
            InitPropDic();
            mSkillDatas = new SkillData[this.baseConfig.skills.Length];
            for (int i = 0; i < baseConfig.skills.Length; i++)
            {
                mSkillDatas[i] = new SkillData(this.sid, baseConfig.skills[i], 1, i + 1);
            }

            OnUpdateLevel();
            InitFight();
        }

        /// <summary>
        /// Rough power from the base dictionary only. s_attack and s_defence stay 0 there, so both
        /// soldier attack and soldier defence terms are 0. The secondary-stat multiplier and skill
        /// score used by UpdateFighting are not applied. Example: base hp 2000 gives 0.035 * 2000 =
        /// 70; base attack 300 with AttackSpeed 1 gives 1.6 * 300 = 480.
        /// </summary>
        void InitFight()
        {
            double hpFight = (0.035 * m_propBaseDic[PropType.hp]);
            double roleAttackFight = (1.6 * m_propBaseDic[PropType.attack] * this.AttackSpeed);
            double roleDefenceFight = (0.035 * m_propBaseDic[PropType.hp] * m_propBaseDic[PropType.defence] / BattleConstConfig.Get().Defence);
            // Awaken ^ AwakenLv scales every soldier term; at AwakenLv 0 the factor is 1. Example:
            // soldier_num 1000 at that level adds 0.0125 * 1000 = 12.5.
            double SoldierCountFight = Math.Pow(BattleConstConfig.Get().Awaken, SoldierInfo.AwakenLv) * 0.0125 * m_propBaseDic[PropType.soldier_num];
            double SoldierAttackFight = (Math.Pow(BattleConstConfig.Get().Awaken, SoldierInfo.AwakenLv) * SoldierInfo.config.AttackSpeed * m_propBaseDic[PropType.s_attack] * (BattleAPI.GetTroopCount(sid, Lv, (long)m_propBaseDic[PropType.soldier_num]) + 1) / 2);
            double SoldierDefenceFight = Math.Pow(BattleConstConfig.Get().Awaken, SoldierInfo.AwakenLv) * (m_propBaseDic[PropType.s_defence]) / BattleConstConfig.Get().Defence;
            //武将战力
            double fight = hpFight + roleAttackFight + roleDefenceFight + SoldierCountFight + SoldierAttackFight + SoldierDefenceFight;

            // The double sum is narrowed to float before rounding, as in UpdateFighting.
            m_fighting = Mathf.RoundToInt((float) fight);
        }
        /// <summary>
        /// 初始化角色数据
        /// </summary>
        /// <param name="array"></param>
        public RoleData(ErlArray array):base()
        {
            // This constructor does not call OnUpdateLevel or InitFight. m_fighting stays -1, so
            // the first read of Fighting or FormationFighting runs a full OnUpdateProp.
            this.count = 1;

            Regist();

            // Server fields are read strictly in this order: sid, uid, exp, stage, star, lit star
            // cells, formation index, equipment, stage cells, soldier pair, skill levels. Shifting
            // one read misaligns every later field.
            int index = 0;
            sid = long.Parse(array.Value[index++].GetValueString());
            // sid has to be parsed before the config lookup and InitPropDic, because both resolve
            // the hero config from sid.
            baseData = NewBasdData(sid);
            InitPropDic();
            uid = array.Value[index++].GetValueString();
            m_exp = long.Parse(array.Value[index++].GetValueString());
            // Level is not sent. It is derived from total experience through the RoleExpConfig
            // table.
            m_Lv = GameUtils.ExpToLv<RoleExpConfig>(HonorCore.Config.ConfigManager.Instance.GetConfigSidDic<RoleExpConfig>(), m_exp);
            m_stage = int.Parse(array.Value[index++].GetValueString());
            m_star = int.Parse(array.Value[index++].GetValueString());
            m_StarActionNumber = StringUtils.ToInt(array.Value[index++].GetValueString());
            m_currentFormationIndex = int.Parse(array.Value[index++].GetValueString());
            //player_equip
            ErlArray equipArray = array.Value[index++] as ErlArray;
            ErlArray equipRecord = equipArray.Value[0] as ErlArray;
            for (int i = 0; i < equipRecord.Value.Length; i++)
            {
                // Each record becomes [equip sid, equip uid, strengthen level]. FindEquipment and
                // RemoveEquipment match on index 1, IsWearingEquipment on index 0, and the
                // equipment attribute pass multiplies by index 2.
                long[] equipData = new long[3];
                ErlArray record = equipRecord.Value[i] as ErlArray;
                equipData[0] = StringUtils.Str2Long(record.Value[0].GetValueString());
                equipData[1] = StringUtils.Str2Long(record.Value[1].GetValueString());
                equipData[2] = StringUtils.Str2Long(record.Value[2].GetValueString());
                EquipList.Add(equipData);
            }

            ErlArray stageArray = array.Value[index++] as ErlArray;
            // Stage cells are replaced, not merged. The list holds the RiseStageCellConfig ids
            // already activated.
            m_stageCellList.Clear();
            for (int i = 0; i < stageArray.Value.Length; i++)
            {
                m_stageCellList.Add(StringUtils.Str2Long(stageArray.Value[i].GetValueString()));
            }
            ErlArray soldier = array.Value[index++] as ErlArray;
            // The soldier arrives as a pair: soldier sid, then soldier star level.
            m_SoldierSid = StringUtils.Str2Int(soldier.Value[0].GetValueString());
            m_SoldierStarLv = StringUtils.Str2Int(soldier.Value[1].GetValueString());

            ErlArray skillLvArray = array.Value[index++] as ErlArray;
            // Skill slots are built from config first and then overwritten by position. The server
            // list may be shorter (the remaining slots keep level 1) but must not be longer than
            // baseConfig.skills.
            mSkillDatas = new SkillData[this.baseConfig.skills.Length];
            for (int i = 0; i < baseConfig.skills.Length; i++)
            {
                mSkillDatas[i] = new SkillData(this.sid, baseConfig.skills[i], 1, i + 1);
            }
            for (int i = 0; i < skillLvArray.Value.Length; i++)
            {
                mSkillDatas[i].Lv =StringUtils.ToInt(skillLvArray.Value[i].GetValueString());
            }
            // The only place addTag is filled; see the field's comment.
            addTag[0] = "camp" + baseConfig.heroRace;
            addTag[1] = "type" + baseConfig.commanderType;
        }

        /// <summary>
        /// Subscribes GetRole and OnLvUpdate to the global dispatcher. Dispose removes the same two
        /// handlers, so every constructor's registration is undone only by calling Dispose.
        /// </summary>
        void Regist()
        {

            Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemAdd, GetRole);
            Main.Inst.GlobalEvent.AddEvent(eName.OnLvUpdate, OnLvUpdate);
        }

        /// <summary>
        /// 获得基础数据
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public override ItemConfig NewBasdData(long sid)
        {
            // Returns the RoleConfig row for sid as the base item config.
            return HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RoleConfig>(sid);
        }

        public T GetBaseData<T>() where T : RoleConfig
        {
            // Reloads the config on every call and overwrites baseData. The as-cast gives null
            // when the row is not a T.
            baseData = NewBasdData(sid) as T;
            return baseData as T;
        }
        #endregion

		#region [属性计算]
        /// <summary>
        /// Adds every PropType below end as a key, with value 0, to each of the eighteen
        /// dictionaries. This assumes the enum values run contiguously from 0. Dictionary.Add
        /// throws on a duplicate key, so this must run exactly once per instance, which each
        /// constructor does.
        /// </summary>
        void InitPropDic()
        {
            int count = (int)PropType.end;
            //初始化Prop
            for (int i = 0; i < count; i++)
            {
                PropType type = (PropType)i;
                m_propBaseDic.Add(type, 0);
                m_propLevelDic.Add(type, 0);
                m_propEquipmentDic.Add(type, 0);
                m_propEquipmentPercentDic.Add(type, 0);
                m_propStageDic.Add(type, 0);
                m_propStarDic.Add(type, 0);
                m_propOtherAttrDic.Add(type, 0);
                m_propSociatyTecDic.Add(type, 0);
                m_propMagicDragonDic.Add(type, 0);
                m_propSoldierDic.Add(type, 0);
                m_propSoldierPercentDic.Add(type, 0);
                m_propOfficialDic.Add(type, 0);
                m_propMagicDragonPercentDic.Add(type, 0);
                m_propMagicDragonBattleDic.Add(type, 0);
                m_propMagicDragonBattlePercentDic.Add(type, 0);
                m_propHeroPalacePercentDic.Add(type, 0);
                m_propSkillDic.Add(type, 0);
                m_propSkillPercentDic.Add(type, 0);
                // Only the base dictionary gets non-zero starting values. Config integers are
                // scaled by 0.0001; for example, originalHP 20000000 becomes 2000. s_attack and
                // s_defence are named only to leave them at 0.
                switch (type)
                {
                    case PropType.s_attack:
                    case PropType.s_defence:
                        break;
                    case PropType.soldier_num:
                        m_propBaseDic[type] = baseConfig.originalMaxSoldierCount * 0.0001d;
                        break;
                    case PropType.attack:
                        m_propBaseDic[type] = baseConfig.originalRoleAttack * 0.0001d;
                        break;
                    case PropType.defence:
                        m_propBaseDic[type] = baseConfig.originalRoleDefence * 0.0001d;
                        break;
                    case PropType.hp:
                        m_propBaseDic[type] = baseConfig.originalHP * 0.0001d;
                        break;
                    case PropType.anger:
                        m_propBaseDic[type] = baseConfig.originalAnger * 0.0001d;
                        break;
                }
            }

        }
        /// <summary>
        /// 获取最终百分比乘数
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public double GetAllPercentValue(PropType type)
        {
            // Each source stores percentage points, not fractions. The hero attribute percent
            // comes back as a fraction and is multiplied by 100 to match.
            double EPer = m_propEquipmentPercentDic[type];

            double OAPer = OfficialModel.Instance.AddPercentAttributeValue(type.ToString());

            double SPer = m_propSkillPercentDic[type];

            double HPer = AddAttrModel.Instance.GetHeroAttrPercentByType(type, baseConfig) * 100;

            double MPer = m_propMagicDragonPercentDic[type];

            double SoldierPer = m_propSoldierPercentDic[type];

            double percent = EPer + HPer + OAPer + MPer + SPer + SoldierPer;
            // Example: equipment 10, official 5, hero 0.02 (becomes 2), magic dragon 3 give 20
            // points, returned as 0.2. Callers then multiply by 1.2.
            return percent * 0.01;
        }

        /// <summary>
        /// 获取最终固定值
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public double GetFixedPropValue(PropType type)
        {
            double fValue = 0;
            // Sums the nine fixed-value sources. The base and level dictionaries are left out
            // because every getter adds base value and level growth itself, and the battle
            // dictionaries are added only by the _Battle getters.
            fValue = m_propEquipmentDic[type] + m_propStageDic[type] + m_propStarDic[type] + m_propOtherAttrDic[type] + m_propSociatyTecDic[type] + m_propMagicDragonDic[type] + m_propSoldierDic[type] + m_propOfficialDic[type] + m_propSkillDic[type];
            if (type == PropType.soldier_num)
            {
                // Only soldier count gets the extra flat bonus from WarHallModel, so both
                // MaxSoldierCount and MaxSoldierCount_Battle include it.
                fValue += WarHallModel.Inst.Data.SolderAdditNum;
            }
            return fValue;
        }
        /// <summary>
        /// 获取最终固定值(战场使用)
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public double GetAddBattleFixedPropValue(PropType type)
        {
            return m_propMagicDragonBattleDic[type];
        }
        /// <summary>
        /// 获取最终百分比乘数(战场使用)
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public double GetAddBattlePercentValue(PropType type)
        {
            // Adds the magic dragon battle and hero palace percentage points and converts them to
            // a fraction. The _Battle getters add this on top of GetAllPercentValue.
            double percent = m_propMagicDragonBattlePercentDic[type] + m_propHeroPalacePercentDic[type];
            
            return percent * 0.01;
        }
        /// <summary>
        /// 更新技能类型属性【技能系统初始化后才开配置表数据】
        /// </summary>
        void OnUpdateSkill()
        {
            // Both skill dictionaries are zeroed before refilling because
            // AddBaseAttributeValueBySkill accumulates with +=; without the reset each refresh
            // would stack on the previous one. Every OnUpdate* method here follows this
            // zero-then-fill pattern.
            int count = (int)PropType.end;
            for (int i = 0; i < count; i++)
            {
                PropType type = (PropType)i;
                this.m_propSkillDic[type] = 0;
                this.m_propSkillPercentDic[type] = 0;
            }
            AddBaseAttributeValueBySkill();
        }

        /// <summary>
        /// 更新装备类型属性
        /// </summary>
        void OnUpdateEquipmentModel()
        {
            // Zeroes fixed and percent equipment values, then rebuilds both from EquipList,
            // including the suit bonus.
            int count = (int)PropType.end;
            for (int i = 0; i < count; i++)
            {
                PropType type = (PropType)i;
                this.m_propEquipmentDic[type] = 0;
                this.m_propEquipmentPercentDic[type] = 0;
            }
            AddBaseAttributeValueByEquipment();
        }
        /// <summary>
        /// 更新阶级属性
        /// </summary>
        void OnUpdateStageModel()
        {
            RiseStageConfig _RiseStageConfig = null;
            int count = (int)PropType.end;
            // Stage attributes come from the RiseStageConfig for the current stage. Its id is the
            // decimal concatenation of commanderType, aptitude and stage; for example, 3, 12 and 4
            // give "3124", i.e. 3124. At stage 0 the config stays null and only activated cells
            // contribute.
            if (Stage > 0)
            {
                //阶级数量
                string sid = baseConfig.commanderType.ToString() + baseConfig.aptitude.ToString() + Stage.ToString();
                long sid_ = StringUtils.Str2Long(sid);
                _RiseStageConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RiseStageConfig>(sid_);

            }
            for (int i = 0; i < count; i++)
            {
                PropType type = (PropType)i;
                m_propStageDic[type] = 0;
            }
            AddBaseAttributeValueByStage(_RiseStageConfig);

            // Each skill re-evaluates its open flag after the stage change. OnUpdateSkill and
            // SkillFight read isOpen, so the All path in OnUpdateProp runs the stage update before
            // the skill update.
            for (int i = 0; i < mSkillDatas.Length; i++)
            {
                mSkillDatas[i].CheckSkillIsOpen();
            }
            
        }

        /// <summary>
        /// 更新升星属性
        /// </summary>
        void OnUpdateStarModel()
        {
            int count = (int)PropType.end;
            // The config is keyed by both Star and StarActionNumber, so lighting a star cell
            // changes these attributes too. A missing row is logged by GetRiseStarConfig and then
            // ignored by AddBaseAttributeValueByStar.
            RiseStarConfig _RiseStarConfig = GetRiseStarConfig();
            for (int i = 0; i < count; i++)
            {
                PropType type = (PropType)i;
                m_propStarDic[type] = 0;
            }
            AddBaseAttributeValueByStar(_RiseStarConfig);
        }

        /// <summary>
        /// 更新兵力属性
        /// </summary>
        void OnUpdateSoldierModel()
        {
            // Zeroes fixed and percent soldier values and rebuilds them from the soldier's
            // attributes at its current star level.
            int count = (int)PropType.end;
            for (int i = 0; i < count; i++)
            {
                PropType type = (PropType)i;
                this.m_propSoldierDic[type] = 0;
                this.m_propSoldierPercentDic[type] = 0;
            }
            AddBaseAttributeValueBySoldier();
        }

        /// <summary>
        /// 点将影响
        /// </summary>
        void OnUpdateMagicDragonModel()
        {
            // Fixed-value magic dragon bonuses, independent of formation, filtered by the addTag
            // pair.
            int count = (int)PropType.end;
            for (int i = 0; i < count; i++)
            {
                PropType type = (PropType)i;
                this.m_propMagicDragonDic[type] = 0;
            }
            //计算的是数值类型的属性
            MagicDragonModel.Instance.AddBaseAttributeValue(m_propMagicDragonDic, addTag);
        }
        /// <summary>
        /// 点将影响
        /// </summary>
        void OnUpdateMagicDragonPercentModel()
        {
            // Percent magic dragon bonuses, using the same tags with mode 1 and the percent flag
            // set.
            int count = (int)PropType.end;
            for (int i = 0; i < count; i++)
            {
                PropType type = (PropType)i;
                this.m_propMagicDragonPercentDic[type] = 0;
            }
            //计算的是百分比类型的属性
            MagicDragonModel.Instance.AddBaseAttributeValue(m_propMagicDragonPercentDic, addTag, 1, true);
        }

        /// <summary>
        /// 点将影响战斗(批量计算)
        /// </summary>
        void OnUpdateMagicDragonBattlePercentModel()
        {
            // The dictionary is zeroed first, so a hero found in no non-PVE formation ends with no
            // battle percent bonus. The magic dragon data is only checked for presence here; it is
            // not passed to AddBaseAttributeValue.
            int count = (int)PropType.end;
            for (int i = 0; i < count; i++)
            {
                PropType type = (PropType)i;
                this.m_propMagicDragonBattlePercentDic[type] = 0;
            }
            FormationData _FormationData = FormationManager.Instance.GetCurRoleIDInFormation(uid, false);
            if (_FormationData == null)　{return;}
            MagicDragonData _MagicDragonData = MagicDragonModel.Instance.GetMagicDragonData(_FormationData.mMagicDragonID);
            if (_MagicDragonData != null)
            {
                //计算的是百分比类型的属性 （2 除出阵以外的=1+2）
                MagicDragonModel.Instance.AddBaseAttributeValue(m_propMagicDragonBattlePercentDic, addTag, 2, true);
            }
        }

        /// <summary>
        /// 点将影响战斗(实时计算)
        /// </summary>
        void OnUpdateMagicDragonBattleModel()
        {
            // Fixed battle bonus for the non-PVE formation holding this uid. Unlike the percent
            // version, the looked-up magic dragon data itself is passed along.
            int count = (int)PropType.end;
            for (int i = 0; i < count; i++)
            {
                PropType type = (PropType)i;
                this.m_propMagicDragonBattleDic[type] = 0;
            }
            FormationData _FormationData = FormationManager.Instance.GetCurRoleIDInFormation(uid, false);
            if (_FormationData == null) { return; }
            MagicDragonData _MagicDragonData = MagicDragonModel.Instance.GetMagicDragonData(_FormationData.mMagicDragonID);
            if (_MagicDragonData != null)
            {
                //计算的是数值类型的属性 （1 除出阵已外的=1+2）
                MagicDragonModel.Instance.AddBaseAttributeValueByData(_MagicDragonData, m_propMagicDragonBattleDic, addTag, 2);
            }
        }

        /// <summary>
        /// 名将殿影响
        /// </summary>
        void OnUpdateHeroPalaceModel()
        {
            // Hero palace percentages depend on the group id of the non-PVE formation holding this
            // uid. Without such a formation the bonus stays 0.
            int count = (int)PropType.end;
            for (int i = 0; i < count; i++)
            {
                PropType type = (PropType)i;
                this.m_propHeroPalacePercentDic[type] = 0;
            }
            FormationData _FormationData = FormationManager.Instance.GetCurRoleIDInFormation(uid, false);
            if (_FormationData == null) { return; }
           //计算的是百分比类型的属性
            HeroPalaceModel.Instance.AddPercentAttributeValue(m_propHeroPalacePercentDic, _FormationData.mGroupID);
        }

        /// <summary>
        /// 点将影响战斗(实时计算)PVE
        /// </summary>
        void OnUpdatePVEMagicDragonBattlePercentModel()
        {
            // PVE counterpart of OnUpdateMagicDragonBattlePercentModel; the true flag selects the
            // PVE formation. PVE and non-PVE results share one dictionary, so whichever update ran
            // last decides the battle values.
            int count = (int)PropType.end;
            for (int i = 0; i < count; i++)
            {
                PropType type = (PropType)i;
                this.m_propMagicDragonBattlePercentDic[type] = 0;
            }
            FormationData _FormationData = FormationManager.Instance.GetCurRoleIDInFormation(uid, true);
            if (_FormationData == null) { return; }
            MagicDragonData _MagicDragonData = MagicDragonModel.Instance.GetMagicDragonData(_FormationData.mMagicDragonID);
            if (_MagicDragonData != null)
            {
                //计算的是数值类型的属性 （1 除出阵已外的=1+2）
                MagicDragonModel.Instance.AddBaseAttributeValue(m_propMagicDragonBattlePercentDic, addTag, 2, true);
            }
        }

        /// <summary>
        /// 点将影响战斗(实时计算)PVE
        /// </summary>
        void OnUpdatePVEMagicDragonBattleModel()
        {
            // PVE counterpart of OnUpdateMagicDragonBattleModel, writing to the same shared fixed
            // battle dictionary.
            int count = (int)PropType.end;
            for (int i = 0; i < count; i++)
            {
                PropType type = (PropType)i;
                this.m_propMagicDragonBattleDic[type] = 0;
            }
            FormationData _FormationData = FormationManager.Instance.GetCurRoleIDInFormation(uid, true);
            if (_FormationData == null) { return; }
            MagicDragonData _MagicDragonData = MagicDragonModel.Instance.GetMagicDragonData(_FormationData.mMagicDragonID);
            if (_MagicDragonData != null)
            {
                //计算的是数值类型的属性 （1 除出阵已外的=1+2）
                MagicDragonModel.Instance.AddBaseAttributeValueByData(_MagicDragonData, m_propMagicDragonBattleDic, addTag, 2);
            }
        }

        /// <summary>
        /// 名将殿影响PVE
        /// </summary>
        void OnUpdatePVEHeroPalaceModel()
        {
            // PVE counterpart of OnUpdateHeroPalaceModel, overwriting the same percent dictionary.
            int count = (int)PropType.end;
            for (int i = 0; i < count; i++)
            {
                PropType type = (PropType)i;
                this.m_propHeroPalacePercentDic[type] = 0;
            }
            FormationData _FormationData = FormationManager.Instance.GetCurRoleIDInFormation(uid, true);
            if (_FormationData == null) { return; }
            //计算的是百分比类型的属性
            HeroPalaceModel.Instance.AddPercentAttributeValue(m_propHeroPalacePercentDic, _FormationData.mGroupID);
        }

        /// <summary>
        /// Refreshes only the formation-dependent dictionaries for the PVE formation, then
        /// recomputes m_formationFighting. m_fighting is untouched, because it never reads these
        /// dictionaries.
        /// </summary>
        public void UpdatePVEProp()
        {
            OnUpdatePVEMagicDragonBattlePercentModel();
            OnUpdatePVEMagicDragonBattleModel();
            OnUpdatePVEHeroPalaceModel();
            UpdateFormationFighing();
        }
        /// <summary>
        /// Non-PVE version of UpdatePVEProp, for the normal formation lookup.
        /// </summary>
        public void UpdatePVPProp()
        {
            OnUpdateMagicDragonBattlePercentModel();
            OnUpdateMagicDragonBattleModel();
            OnUpdateHeroPalaceModel();
            UpdateFormationFighing();
        }

        /// <summary>
        /// 官府影响
        /// </summary>
        void OnUpdateOfficialModel()
        {
            // Values are assigned rather than added, so no reset pass is needed before this loop.
            int count = (int)PropType.end;
            for (int i = 0; i < count; i++)
            {
                PropType type = (PropType)i;
                m_propOfficialDic[type] = OfficialModel.Instance.CalcAddAttr(type.ToString());
            }
        }

        /// <summary>
        /// 通过阶数添加基础属性
        /// </summary>
        /// <param name="_RiseStageConfig"></param>
        void AddBaseAttributeValueByStage(RiseStageConfig _RiseStageConfig)
        {
            #region
            //解析等级配置表数据
            if (_RiseStageConfig != null)
            {
                // Attribute rows are [PropType name, value string]. Enum.Parse throws if a name is
                // not a PropType member.
                string[][] attr = _RiseStageConfig.Attribute;
                for (int i = 0; i < attr.Length; i++)
                {
                    PropType type = (PropType)Enum.Parse(typeof(PropType), attr[i][0]);
                    m_propStageDic[type] += GameUtils.GetValue(attr[i][1]);
                }

                // Cell bonuses are added on top of the stage row. Every id in m_stageCellList must
                // resolve to a RiseStageCellConfig, or reading Attribute throws.
                for (int i = 0; i < m_stageCellList.Count; i++)
                {
                    RiseStageCellConfig config = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(m_stageCellList[i]);
                    string[][] cellAttr = config.Attribute;
                    for (int j = 0; j < cellAttr.Length; j++)
                    {
                        PropType type = (PropType)Enum.Parse(typeof(PropType), cellAttr[j][0]);
                        m_propStageDic[type] += GameUtils.GetValue(cellAttr[j][1]);
                    }
                }
            }

            // Handles stage 0, where OnUpdateStageModel passes a null config. For that caller the
            // two cell loops never both run.
            if (Stage == 0)
            {
                for (int i = 0; i < m_stageCellList.Count; i++)
                {
                    RiseStageCellConfig config = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(m_stageCellList[i]);
                    string[][] cellAttr = config.Attribute;
                    for (int j = 0; j < cellAttr.Length; j++)
                    {
                        PropType type = (PropType)Enum.Parse(typeof(PropType), cellAttr[j][0]);
                        m_propStageDic[type] += GameUtils.GetValue(cellAttr[j][1]);
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// 兵种阶级增加基础属性
        /// </summary>
        public void AddBaseAttributeValueBySoldier()
        {
            #region
            // Soldier attributes are split by their own isPercent flag: percent entries feed
            // GetAllPercentValue, the rest feed GetFixedPropValue.
            List<AttributeEntity> list = SoldierInfo.GetSoldierAttribute(SoldierStarLv).getAllAttribute();
            for (int i = 0; i < list.Count; i++)
            {
                PropType type = (PropType)Enum.Parse(typeof(PropType), list[i].AttributeType);
                if (list[i].isPercent)
                {
                    m_propSoldierPercentDic[type] += list[i].GetValue();
                }
                else
                {
                    m_propSoldierDic[type] += list[i].GetValue();
                }
            }
            #endregion
        }

        /// <summary>
        /// 通过装备增加基础属性
        /// </summary>
        public void AddBaseAttributeValueByEquipment()
        {
            #region 装备
            // Keeps the config of the last equipped item; only that item's suit is checked after
            // the loop.
            EquipConfig config = null;
            for (int k = 0; k < EquipList.Count; k++)
            {
                // The record's sid (index 0) keys both the equipment config and its strengthen
                // config.
                EquipConfig _config = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<EquipConfig>(EquipList[k][0]);
                config = _config;
                //解析等级配置表数据
                string[][] attr = _config.Attribute;
                for (int i = 0; i < attr.Length; i++)
                {
                    PropType type = (PropType)Enum.Parse(typeof(PropType), attr[i][0]);
                    m_propEquipmentDic[type] += GameUtils.GetValue(attr[i][1]);
                }

                //强化属性
                EquipStrengthConfig _strengthConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(EquipList[k][0]);
                string[][] strengthAttr = _strengthConfig.Attribute;
                for (int i = 0; i < strengthAttr.Length; i++)
                {
                    PropType type = (PropType)Enum.Parse(typeof(PropType), strengthAttr[i][0]);
                    // Strengthen values scale linearly with the strengthen level stored at index
                    // 2. Example: a strengthen row of attack 5 at level 3 adds 15.
                    m_propEquipmentDic[type] += GameUtils.GetValue(strengthAttr[i][1]) * EquipList[k][2];
                }
            }
            //计算套装
            if (config != null)
            {
                // Counts equipped items whose sid is in the last item's suit list. The full-suit
                // bonus applies only when that count equals the suit size; for example, all 4 of a
                // 4-piece suit.
                int sameCount = 0;
                long[] suits = config.suitID;
                for (int i = 0; i < EquipList.Count; i++)
                {
                    long sid = EquipList[i][0];
                    if (suits.Contains(sid))
                    {
                        sameCount++;
                    }
                }

                if (sameCount == config.suitID.Length)
                {
                    for (int i = 0; i < config.suitAttribute.Length; i++)
                    {
                        string[] attr = config.suitAttribute[i];
                        PropType type = (PropType)Enum.Parse(typeof(PropType), attr[0]);
                        double value = GameUtils.GetValue(attr[1]);

                        // A suit value is routed by its string: percent strings go to the percent
                        // dictionary, the rest to the fixed one.
                        if(GameUtils.CheckIsPercentAttr(attr[1]))
                        {
                            m_propEquipmentPercentDic[type] += value;
                        }
                        else
                        {
                            m_propEquipmentDic[type] += value;
                        }
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// 根据强化系数，获得相应的装备数量
        /// </summary>
        /// <param name="intersify"></param>
        /// <returns></returns>
        public int GetNumByStrength(int intersify)
        {
            // Counts equipped items whose strengthen level is at least the given value. Example:
            // levels 2, 5 and 7 with threshold 5 give 2.
            int num = 0;
            for (int i = 0; i < EquipList.Count; i++)
            {
                if (EquipList[i][2] >= intersify)
                {
                    num++;
                }
            }
            return num;
        }
        /// <summary>
        /// 装备发生强化后，通知本地的数据
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="intersify"></param>
        public void SetEquipmentIntersify(long uid, int intersify)
        {
            // Matches on the equipment uid (index 1) and updates only the first match. Attributes
            // are not refreshed here; OnUpdateProp(PropModelType.Equipment) must follow for the
            // change to show.
            for (int i = 0; i < EquipList.Count; i++)
            {
                if (EquipList[i][1].Equals(uid))
                {
                    EquipList[i][2] = intersify;
                    return;
                }
            }
        }
        /// <summary>
        /// 是否穿戴装备
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public bool IsWearingEquipment(long sid)
        {
            // Matches on the equipment config sid (index 0), so any copy of that equipment counts.
            for (int i = 0; i < EquipList.Count; i++)
            {
                if (EquipList[i][0].Equals(sid))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 查找装备
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public EquipData FindEquipment(long  uid)
        {
            // The EquipData comes from ItemData.GetNewItemData; its strengthen level and worn
            // state are then set from the stored record. The sid must map to an EquipData, or the
            // as-cast yields null and the next assignment throws.
            EquipData data = null;
            if (EquipList.Exists(v => v[1].Equals(uid)))
            {
                long[] array = EquipList.Find(v => v[1].Equals(uid));
                data = ItemData.GetNewItemData(array[0], array[1].ToString()) as EquipData;
                data.intersify = (int)array[2];
                data.state = (int)eEquipPutOnState.Putin;
            }
            return data;
        }
        /// <summary>
        /// 查找装备
        /// </summary>
        /// <param name="part"></param>
        /// <returns></returns>
        public EquipData FindEquipmentWithPart(EquipPart part)
        {
            // Returns the first equipped item whose config part equals part, or null when none
            // matches or nothing is equipped.
            EquipData data = null;
            for (int i = 0; i < EquipList.Count; i++)
            {
                long[] array = EquipList[i];
                data = ItemData.GetNewItemData(array[0], array[1].ToString()) as EquipData;
                data.intersify = (int)array[2];
                data.state = (int)eEquipPutOnState.Putin;
                if (data.GetBaseData<EquipConfig>().equipPart == (int)part)
                {
                    return data;
                }
            }
            return null;
        }
        /// <summary>
        /// 获取装备列表
        /// </summary>
        /// <returns></returns>
        public List<EquipData> GetEquipmentDataList()
        {
            // Builds one EquipData per record, in EquipList order, each marked as worn with its
            // stored strengthen level.
            List<EquipData> listData = new List<EquipData>();
            EquipData data = null;
            for (int i = 0; i < EquipList.Count; i++)
            {
                long[] array = EquipList[i];
                data = ItemData.GetNewItemData(array[0], array[1].ToString()) as EquipData;
                data.intersify = (int)array[2];
                data.state = (int)eEquipPutOnState.Putin;
                listData.Add(data);
            }
            return listData;
        }
        /// <summary>
        /// 穿上装备
        /// </summary>
        /// <param name="array"></param>
        public void AddEquipment(long[] array)
        {
            //已经存在该装备，则不装配
            if (EquipList.Exists(v => v[1].Equals(array[1])))
            {
                return;
            }
            // The array is kept as given and must follow the [sid, uid, strengthen level] layout.
            // Attributes are not refreshed here.
            EquipList.Add(array);
        }
        /// <summary>
        /// 卸下装备
        /// </summary>
        /// <param name="uid"></param>
        public void RemoveEquipment(long uid)
        {
            // Removes only the first record with this uid, and does not refresh attributes.
            if (EquipList.Exists(v => v[1].Equals(uid)))
            {
                long[] array = EquipList.Find(v => v[1].Equals(uid));
                EquipList.Remove(array);
            }
        }

        /// <summary>
        /// 根据该武将的实际拥有的装备，判断是否可以装备该类型的装备
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public bool CanWearEquipment(long sid)
        {
            return true;
        }

        public bool IsWearingDecoration(long sid)
        {
            return sid == DecorationSid;
        }

        /// <summary>
        /// 通过技能增加基础属性
        /// </summary>
        public void AddBaseAttributeValueBySkill()
        {
            // Only open skills contribute. A skill's attribute names are fixed, and the value row
            // is chosen by level from attArray, so Lv must be at least 1.
            for (int i = 0; i < mSkillDatas.Length; i++)
            {
                if (!mSkillDatas[i].isOpen)
                {
                    continue;
                }
                string[] attrNames = mSkillDatas[i].baseData.attribute;
                if (attrNames.Length == 0)
                {
                    continue;
                }
                string[] attrValues = mSkillDatas[i].baseData.attArray[mSkillDatas[i].Lv - 1];
                for (int j = 0; j < attrNames.Length; j++)
                {
                    string attrName = attrNames[j];
                    // A row with one value applies it to every attribute name. Example: names
                    // ["attack", "hp"] with row ["5%"] add 5 percentage points to both.
                    string attrValue = attrValues.Length == 1 ? attrValues[0] : attrValues[j];
                    // "end" entries are placeholders and are skipped before Enum.Parse.
                    if (attrName == "end")
                    {
                        continue;
                    }
                    PropType type = (PropType)Enum.Parse(typeof(PropType), attrName);
                    if (GameUtils.CheckIsPercentAttr(attrValue))
                    {
                        // Percent values keep only the number before '%', stored as percentage
                        // points to match GetAllPercentValue's 0.01 scale.
                        string[] parts = attrValue.Split('%');
                        m_propSkillPercentDic[type] += StringUtils.Str2Double(parts[0]);
                    }
                    else
                    {
                        m_propSkillDic[type] += StringUtils.ToDouble(attrValue);
                    }
                }
            }
        }

        /// <summary>
        /// 是否可以升级技能
        /// </summary>
        /// <returns></returns>
        public bool CanUpSkill()
        {
            // Returns false when the skill-upgrade function is not open, without looking at
            // skills.
            if (!FunctionModel.Instance.IsOpen(FUNCTION_ID.HeroSkillUp, false))
            {
                return false;
            }
            // True only if every open skill is below its maximum level and the current money
            // covers that skill's next cost on its own. Costs are not summed across skills; one
            // maxed skill makes the result false.
            for (int i = 0; i < mSkillDatas.Length; i++)
            {
                if (!mSkillDatas[i].isOpen)
                {
                    continue;
                }
                if (mSkillDatas[i].IsMaxLv)
                {
                    return false;
                }
                long money = PlayerModel.Inst.GetCoinCount(ResType.Res_Money);
                // Upgrade cost is indexed by current level minus one; level 0 has no entry.
                if (mSkillDatas[i].Lv > 0 && money < mSkillDatas[i].baseData.upLevelCost[mSkillDatas[i].Lv - 1])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 通过星级增加基础属性
        /// </summary>
        ///<param name="_RiseStarConfig"></param>
        void AddBaseAttributeValueByStar(RiseStarConfig _RiseStarConfig)
        {
            #region
            //解析等级配置表数据
            if (_RiseStarConfig != null)
            {
                // A null config (missing star row) leaves the star dictionary at zero.
                string[][] attr = _RiseStarConfig.Attribute;
                for (int i = 0; i < attr.Length; i++)
                {
                    PropType type = (PropType)Enum.Parse(typeof(PropType), attr[i][0]);
                    m_propStarDic[type] += GameUtils.GetValue(attr[i][1]);
                }
            }
            #endregion
        }
		/// <summary>
		/// 通过等级增加基础属性
		/// </summary>
		void OnUpdateLevel()
		{
            // The first loop zeroes, the second refills. Only the four growth types receive
            // non-zero values. The attribute getters recompute growth inline; this dictionary is
            // only exposed through PropLevelDic.
            int maxType = (int)PropType.end;
            for (int i = 0; i < maxType; i++)
            {
                m_propLevelDic[(PropType)i] = 0;
            }
            for (int i = 0; i < maxType; i++)
            {
                PropType type = (PropType)i;
                double value = AddAttributeValue(type); ;
                m_propLevelDic[type] = value;
            }
		}

        /// <summary>
        /// 添加增加属性值
        /// </summary>
        /// <param name="_type"></param>
        /// <returns></returns>
        double AddAttributeValue(PropType _type)
        {
            // Growth per level is picked by star, then multiplied by levels above 1. Example:
            // AttackGrowUpValue[2] = 500 at Star 3, Lv 11 gives 500 * 10 * 0.0001 = 0.5. At Lv 1
            // every type is 0.
            double value = 0;
            switch (_type)
            {
                case PropType.soldier_num:
                    value = baseConfig.MaxSoldierCountGrowUpValue[Star - 1] * (this.Lv - 1) * 0.0001;
                    break;
                case PropType.attack:
                    value = baseConfig.AttackGrowUpValue[Star - 1] * (this.Lv - 1) * 0.0001;
                    break;
                case PropType.defence:
                    value = baseConfig.defenceGrowUpValue[Star - 1] * (this.Lv - 1) * 0.0001;
                    break;
                case PropType.hp:
                    value = baseConfig.HPGrowUpValue[Star - 1] * (this.Lv - 1) * 0.0001;
                    break;
            }
            return value;
        }

        /// <summary>
        /// 基础属性(其他角色属性)(没有成长属性)
        /// </summary>
        void OnUpdateOthersAttr()
        {
            //初始化
            int PropTypeLen = (int)PropType.end;
            // Zeroes the constant per-hero values before asking AddAttrModel for each type.
            for (int PropIndex = 0; PropIndex < PropTypeLen; PropIndex++)
            {
                PropType type = (PropType)PropIndex;
                this.m_propOtherAttrDic[type] = 0;
            }
            //获得一个角色的基础值
            for (int i = 0; i < PropTypeLen; i++)
            {
                PropType type = (PropType)i;
                double value = AddAttrModel.Instance.GetHeroAttrConstantByType(type, this.baseConfig);
                m_propOtherAttrDic[type] = value;
            }
        }
        /// <summary>
        /// 公会科技属性
        /// </summary>
        void OnUpdateSociatyTecDic()
        {
            //初始化
            int PropTypeLen = (int)PropType.end;
            for (int PropIndex = 0; PropIndex < PropTypeLen; PropIndex++)
            {
                PropType type = (PropType)PropIndex;
                this.m_propSociatyTecDic[type] = 0;
            }
            //数据处理
            for (int i = 0; i < PropTypeLen; i++)
            {
                PropType type = (PropType)i;
                double value = 0;
                m_propSociatyTecDic[type] = value;
            }
        }

        #endregion

        /// <summary>
        /// 属性类型
        /// </summary>
        public enum PropModelType
        {
            /// <summary>
            /// Chooses what OnUpdateProp refreshes. All refreshes every source in a fixed order,
            /// and CurrentSoldierCount only recomputes the soldier score before the power update.
            /// </summary>
            All,
            Equipment,
            Stage,
            Star,
            Level,
            Skill,
            Others,
            SociatyTecDic,
            Weapon,
            CurrentSoldierCount,
            MagicDragon,
            Soldier,
            Official,
            HeroPalace,
            end,
        }
        /// <summary>
        /// 更新角色属性
        /// </summary>
        public void OnUpdateProp(PropModelType type = PropModelType.All, bool _NoticeTaskModel = true)
        {
            // While power has never been computed (-1), any partial request becomes All, so the
            // first refresh always fills every dictionary.
            if (m_fighting == -1)
            {
                type = PropModelType.All;
            }

            switch (type)
            {
                // Each partial branch refreshes one source and, where listed, its matching score
                // field. The two power figures are recomputed after every branch.
                case PropModelType.Equipment:
                    OnUpdateEquipmentModel();
                    EquipSorce();
                    break;
                case PropModelType.Stage:
                    OnUpdateStageModel();
                    StageSorce();
                    break;
                case PropModelType.Star:
                    OnUpdateStarModel();
                    StarSorce();
                    break;
                case PropModelType.Level:
                    OnUpdateLevel();
                    LvSorce();
                    break;
                case PropModelType.Others:
                    OnUpdateOthersAttr();
                    break;
                case PropModelType.Skill:
                    OnUpdateSkill();
                    SkillFight();
                    break;
                case PropModelType.Official:
                    OnUpdateOfficialModel();
                    break;
                case PropModelType.SociatyTecDic:
                    OnUpdateSociatyTecDic();
                    break;
                case PropModelType.CurrentSoldierCount:
                    SoldierSorce();
                    break;
                case PropModelType.MagicDragon:
                    OnUpdateMagicDragonModel();
                    OnUpdateMagicDragonPercentModel();
                    OnUpdateMagicDragonBattleModel();
                    OnUpdateMagicDragonBattlePercentModel();
                    break;
                case PropModelType.Soldier:
                    OnUpdateSoldierModel();
                    break;
                case PropModelType.HeroPalace:
                    OnUpdateHeroPalaceModel();
                    break;
                // Order matters: the stage update sets skill open flags before OnUpdateSkill reads
                // them. The battle-side magic dragon and hero palace values here come from the
                // non-PVE formation lookup.
                case PropModelType.All:
                    //各个模块属性的汇总
                    OnUpdateEquipmentModel();
                    OnUpdateStageModel();
                    OnUpdateStarModel();
                    OnUpdateLevel();
                    OnUpdateSkill();
                    OnUpdateOthersAttr();
                    OnUpdateSociatyTecDic();
                    OnUpdateMagicDragonModel();
                    OnUpdateMagicDragonPercentModel();
                    OnUpdateMagicDragonBattleModel();
                    OnUpdateMagicDragonBattlePercentModel();
                    OnUpdateHeroPalaceModel();
                    OnUpdateSoldierModel();
                    OnUpdateOfficialModel();
                    LvSorce();
                    StarSorce();
                    StageSorce();
                    EquipSorce();
                    SoldierSorce();
                    SkillSorce();
                    break;
            }
            // Both power updates dispatch RoleFightingUpdate. The task refresh event is sent
            // unless _NoticeTaskModel is false.
            UpdateFighting();
            UpdateFormationFighing();
            if (_NoticeTaskModel)
            {
                AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
            }

        }
       
        /// <summary>
        /// 更新武将战斗力
        /// </summary>
        void UpdateFighting()
        {
            // Coefficients come from the global table as integers. The numerators are doubles, so
            // a zero coefficient gives infinity or NaN instead of throwing.
            int statCoefficient = StringUtils.ToInt(GameUtils.GetGlobalDef(GlobalDef.FightCoefficient1));

            int damageCoefficient = StringUtils.ToInt(GameUtils.GetGlobalDef(GlobalDef.FightCoefficient2));

            int critRateCoefficient = StringUtils.ToInt(GameUtils.GetGlobalDef(GlobalDef.FightCoefficient3));
             
            // Same six terms as InitFight, but from the full attribute getters. Example: CurrentHP
            // 2000 gives 70; RoleAttack 300 with AttackSpeed 1 gives 480.
            double hpFight = (0.035 * CurrentHP);
            double roleAttackFight = (1.6 * RoleAttack * AttackSpeed);
            double roleDefenceFight = (0.035 * CurrentHP * RoleDefence / BattleConstConfig.Get().Defence);
            double SoldierCountFight = Math.Pow(BattleConstConfig.Get().Awaken, SoldierInfo.AwakenLv) * 0.0125 * MaxSoldierCount;
            // The soldier attack term averages troop count and 1. Example: 5 troops give a factor
            // of (5 + 1) / 2 = 3.
            double SoldierAttackFight = (Math.Pow(BattleConstConfig.Get().Awaken, SoldierInfo.AwakenLv) * SoldierInfo.config.AttackSpeed * SoldierAttack * (BattleAPI.GetTroopCount(sid, Lv, (long)MaxSoldierCount) + 1) / 2);
            double SoldierDefenceFight = Math.Pow(BattleConstConfig.Get().Awaken, SoldierInfo.AwakenLv) * (SoldierDefence) / BattleConstConfig.Get().Defence;

            //技能战力计算
            int SkillFighting = SkillFight();

            double total = hpFight + roleAttackFight + roleDefenceFight + SoldierCountFight + SoldierAttackFight + SoldierDefenceFight + SkillFighting;
            // The summed base power is scaled by the secondary stats divided by the global
            // coefficients. For example, with a statCoefficient of 1000 and hit, dodge, crit and tenacity
            // totalling 200, the factor gains 0.2. The coefficients are parsed as ints from the
            // global table.
            double fight = total * ( 1 + (Hit + Dodge + Crit + Tenacity) / statCoefficient + (PugongReduction + PugongRate + SkillReduction + SkillRate) / damageCoefficient + (CritRate + CritRateDefence) / critRateCoefficient);
            m_fighting = Mathf.RoundToInt((float)fight);

            // Sent with the new value and uid. UpdateFormationFighing uses the same event name for
            // the formation value.
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.RoleFightingUpdate, m_fighting, uid);
        }
        /// <summary>
        /// 更新武将战斗力(战场)
        /// </summary>
        void UpdateFormationFighing()
        {
            // Same formula as UpdateFighting, but every attribute comes from a _Battle getter, so
            // formation-dependent magic dragon and hero palace bonuses count. AttackSpeed is
            // shared by both.
            int statCoefficient = StringUtils.ToInt(GameUtils.GetGlobalDef(GlobalDef.FightCoefficient1));

            int damageCoefficient = StringUtils.ToInt(GameUtils.GetGlobalDef(GlobalDef.FightCoefficient2));

            int critRateCoefficient = StringUtils.ToInt(GameUtils.GetGlobalDef(GlobalDef.FightCoefficient3));
            //战场变化的属性
            double hpFight = (0.035 * CurrentHP_Battle);
            double roleAttackFight = (1.6 * RoleAttack_Battle * AttackSpeed);
            double roleDefenceFight = (0.035 * CurrentHP_Battle * RoleDefence_Battle / BattleConstConfig.Get().Defence);

            double SoldierCountFight = Math.Pow(BattleConstConfig.Get().Awaken, SoldierInfo.AwakenLv) * 0.0125 * MaxSoldierCount_Battle;
            double SoldierAttackFight = (Math.Pow(BattleConstConfig.Get().Awaken, SoldierInfo.AwakenLv) * SoldierInfo.config.AttackSpeed * SoldierAttack_Battle * (BattleAPI.GetTroopCount(sid, Lv, (long)MaxSoldierCount_Battle) + 1) / 2);
            double SoldierDefenceFight = Math.Pow(BattleConstConfig.Get().Awaken, SoldierInfo.AwakenLv) * (SoldierDefence_Battle) / BattleConstConfig.Get().Defence;

            //技能战力计算
            int SkillFighting = SkillFight();

            double total = (hpFight + roleAttackFight + roleDefenceFight + SoldierCountFight + SoldierAttackFight + SoldierDefenceFight + SkillFighting);
            double fight = total * (1 + (Hit_Battle + Dodge_Battle + Crit_Battle + Tenacity_Battle) / statCoefficient + (PugongReduction_Battle + PugongRate_Battle + SkillReduction_Battle + SkillRate_Battle) / damageCoefficient + (CritRate_Battle + CritRateDefence_Battle) / critRateCoefficient);

            m_formationFighting = Mathf.RoundToInt((float)fight);

            // The formation value goes out under the same event name as m_fighting, so listeners
            // receive both kinds of value through RoleFightingUpdate.
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.RoleFightingUpdate, m_formationFighting, uid);
        }

        /// <summary>
        /// 技能战力计算
        /// </summary>
        /// <returns></returns>
        public int SkillFight()
        {
            // Config row 1 scores skills of type 2; row 2 scores every other type.
            HeroSkillFightConfig typeTwoConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<HeroSkillFightConfig>(1);
            HeroSkillFightConfig otherTypeConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<HeroSkillFightConfig>(2);
            int fight = 0;
            for (int i = 0; i < mSkillDatas.Length; i++)
            {
                // Only open skills count, indexed by Lv - 1 without clamping. Each level must fall
                // within the score array, unlike SkillSorce, which clamps.
                if ((mSkillDatas[i] != null) && mSkillDatas[i].isOpen)
                {
                    if (mSkillDatas[i].baseData.skillType == 2)
                    {
                        fight = fight + typeTwoConfig.sorce[mSkillDatas[i].Lv - 1];
                    }
                    else
                    {
                        fight = fight + otherTypeConfig.sorce[mSkillDatas[i].Lv - 1];
                    }
                }
            }
            return fight;
        }
        #region[等级]
        /// <summary>
        /// 当前等级
        /// </summary>
        public int Lv
        {
            get
            {
                // Set from experience by the ErlArray constructor and the Exp setter; otherwise it
                // is the constructor's level argument.
                return m_Lv;
            }
        }
        /// <summary>
        /// 最大等级
        /// </summary>
        public int MaxLv
        {
            get
            {
                // One less than the number of RoleExpConfig rows. The row count is cached in
                // m_maxLv on each read.
                m_maxLv = HonorCore.Config.ConfigManager.Instance.GetConfigCount<RoleExpConfig>();
                return m_maxLv - 1;
            }
        }
        /// <summary>
        /// 经验
        /// </summary>
        public long Exp
        {
            get
            {
                return m_exp;
            }
            set
            {
                //更新经验
                long tmpExp = m_exp;
                // The old level is recomputed from the old experience so the setter can tell
                // whether the level changed.
                int tmpLv = GameUtils.ExpToLv<RoleExpConfig>(HonorCore.Config.ConfigManager.Instance.GetConfigSidDic<RoleExpConfig>(), m_exp);
                m_exp = value;
                //计算当前等级配置表中可配表的最大经验
                long[] sids = HonorCore.Config.ConfigManager.Instance.GetConfigSidDic<RoleExpConfig>();
                // The second-to-last row's Exp is the cap, so the table must have at least two
                // rows in the returned id order. Example: if that row holds 100000, assigning
                // 150000 stores 100000.
                RoleExpConfig maxExpConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(sids[sids.Length - 2]);
                if (m_exp >= maxExpConfig.Exp)
                {
                    m_exp = maxExpConfig.Exp;
                }
                // Level is recalculated from the capped experience.
                m_Lv = GameUtils.ExpToLv<RoleExpConfig>(HonorCore.Config.ConfigManager.Instance.GetConfigSidDic<RoleExpConfig>(), m_exp);
                
				//玩家等级限制武将等级上限
				if(IsLevelLimit)
				{
                    RoleExpConfig levelLimitConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(PlayerModel.Inst.Lv - 1);
					m_exp = levelLimitConfig.Exp;
				}
                // Recomputed after the level limit block so m_Lv matches the final experience.
                m_Lv = GameUtils.ExpToLv<RoleExpConfig>(HonorCore.Config.ConfigManager.Instance.GetConfigSidDic<RoleExpConfig>(), m_exp);

                //发送事件
                if (tmpExp != m_exp)
                {
                    // RoleExpUpdate carries sid, uid, old and new experience, and is sent only
                    // when the stored value actually changed.
                    AppMain.Instance.GlobalEvent.DispatchEvent(eName.RoleExpUpdate, sid, uid, tmpExp, m_exp);
                }
                // A level change refreshes level attributes and power, then announces RoleLevelUp.
                if (tmpLv != m_Lv)
                {
                    //更新属性
                    OnUpdateProp(PropModelType.Level);
                    //通知客户端来进行处理事件
                    AppMain.Instance.GlobalEvent.DispatchEvent(eName.RoleLevelUp, sid, uid);
                    //通知任务模块来进行检查
                    AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
                }
            }
        }

		/// <summary>
		/// 武将等级是否已经达玩家等级
		/// </summary>
		public bool IsLevelLimit
		{
            get
            {
                return false;
            }
		}

        /// <summary>
        /// 战斗力
        /// </summary>
        public int Fighting
        {
            get
            {
                // Lazy first computation. FightingInited keeps this from running more than once,
                // even if the result stays -1. Dispose clears the flag again.
                if (m_fighting.Equals(-1)&&!FightingInited)
                {
                    FightingInited = true;
                    OnUpdateProp();
                }
                return m_fighting;
            }
        }
        /// <summary>
        /// 战斗力(战斗模拟器)
        /// </summary>
        public int FormationFighting
        {
            get
            {
                // Shares FightingInited with Fighting. Whichever getter is read first runs the
                // full OnUpdateProp, which computes both values.
                if (m_formationFighting.Equals(-1) && !FightingInited)
                {
                    FightingInited = true;
                    OnUpdateProp();
                }
                return m_formationFighting;
            }
        }


        #endregion
        #region[品质]
        /// <summary>
        /// 品质
        /// </summary>
        public int Quality
        {
            get
            {
                // 0 means "not read yet"; the first read caches the config quality.
                m_quality = m_quality == 0 ? baseConfig.quality : m_quality;
                return m_quality;
            }
        }
        #endregion
        #region[阶]
        /// <summary>
        /// 阶,对应数值基础样式
        /// </summary>
        int m_stage;
        public int Stage
        {
            get
            {
                // A stored 0 falls back to originalStage, and the getter writes it back. After
                // rebirth sets 0, the next read therefore returns the original stage.
                m_stage = m_stage == 0 ? baseConfig.originalStage : m_stage;
                return m_stage;
            }
            set
            {
                // The comparison uses the raw field, so setting the original stage before the
                // getter has ever run still counts as a change.
                int tmp = m_stage;
                m_stage = value;
                if (m_stage != tmp)
                {
                    // Activated cells belong to the stage being left, so they are cleared before
                    // the stage attributes are rebuilt.
                    m_stageCellList.Clear();
                    OnUpdateProp(PropModelType.Stage);
                    AppMain.Instance.GlobalEvent.DispatchEvent(eName.RiseStage, this);
                }
            }
        }
        /// <summary>
        /// 阶升阶
        /// </summary>
        public int MaxStage
        {
            get
            {
                // Upper bound used by IsMaxStage and the clamps in the rise-stage checks.
                return baseConfig.maxStageCount;
            }
        }
        /// <summary>
        /// 已开的阶升阶
        /// </summary>
        public List<long> StageCellList
        {
            get
            {
                // Live list; adding to it directly bypasses the duplicate check in OnAddStageCell.
                return m_stageCellList;
            }
        }
        #endregion
        #region[星]
        /// <summary>
        /// 当前星
        /// </summary>
        int m_star;
        public int Star
        {
            get
            {
                // Same 0 fallback as Stage, using originalStar. Growth arrays are indexed by Star
                // - 1, so this keeps the index at or above 0 when the config star is at least 1.
                m_star = m_star == 0 ? baseConfig.originalStar : m_star;
                return m_star;
            }
            set
            {
                int temp = m_star;
                m_star = value;
                if (m_star != temp)
                {
                    // Star change refreshes star attributes and power, then raises RiseStar with
                    // this role.
                    OnUpdateProp(PropModelType.Star);
                    AppMain.Instance.GlobalEvent.DispatchEvent(eName.RiseStar, this);
                }
            }
        }
        /// <summary>
        /// 已开的
        /// </summary>
        int m_StarActionNumber;
        public int StarActionNumber
        {
            get
            {
                return m_StarActionNumber;
            }
            set
            {
                // Number of lit cells in the current star's cell array. It is part of the
                // RiseStarConfig id, so changing it changes which row supplies star attributes.
                int temp = m_StarActionNumber;
                m_StarActionNumber = value;
                if (m_StarActionNumber != temp)
                {
                    OnUpdateProp(PropModelType.Star);
                    AppMain.Instance.GlobalEvent.DispatchEvent(eName.RiseStar, this);
                }
            }
        }
        /// <summary>
        /// 最大星
        /// </summary>
        public int MaxStar
        {
            get
            {
                // Upper bound used by IsMaxStar and GetRiseStarConfigList.
                return baseConfig.maxStarCount;
            }
        }
        #endregion

        #region[基础属性]


        long m_exp = 0;
        int m_quality = 0;
        RoleConfig mBaseConfig;
        /// <summary>
        /// Parallel to baseConfig.skills by index. Every constructor fills every slot, so loops
        /// here index it without gaps.
        /// </summary>
        public SkillData[] mSkillDatas;
        int m_SoldierSid = 0;
        int m_SoldierStarLv = 0;
        int m_SoldierAwakeLv = 0;
        /// <summary>
        /// Cached soldier object, rebuilt by SoldierInfo whenever its config id no longer matches
        /// m_SoldierSid.
        /// </summary>
        SoldierData m_SoldierInfo;
        BuildingItemData m_linkBuildingItemData;
        bool _inPveFormation = false;
        long m_currentFormationIndex = 0;
        /// <summary>
        /// Set by the first Fighting or FormationFighting read. CurrentSoldierCount only triggers
        /// refreshes once this is set.
        /// </summary>
        bool FightingInited = false;
        public long CurrentPositionIndex = -1;
        public int CurrentPvePositionIndex = -1;
        public long DecorationSid = 0;
        public long DecorationUID = 0;
        double m_hp = 0;
        double m_attack = 0;
        double m_defence = 0;
        double m_hit = 0;
        double m_dodge = 0;
        double m_crit = 0;
        double m_tenacity = 0;
        double m_CritRate = 0;
        double m_CritRateDefence = 0;
        double m_AttackRange = 0;
        /// <summary>
        /// Written only by the AttackSpeed getter; GetPropByType reads this field directly.
        /// </summary>
        double m_AttackSpeed = 0;
        double m_MoveSpeed = 0;
        double m_AngerSpeed = 0;
        double m_Anger = 0;

        double m_avoidence = 0;
        double m_PugongReduction = 0;
        double m_PugongRate = 0;
        double m_SkillReduction = 0;
        double m_SkillRate = 0;
        double m_Vampire = 0;

        double m_soldierAttack = 0;
        double m_soldierDefence = 0;
        int m_maxSoldierCount = 0;
        int m_skillLv = 1;
        int m_maxLv = 0;
        int m_soldierLv = 0;
        int m_currentSoldierCount = 0;

        int m_currentInjuredSoldierCount = 0;



        /// <summary>
        /// 基础属性
        /// </summary>
        Dictionary<PropType, double> m_propBaseDic = new Dictionary<PropType, double>();
        /// <summary>
        /// 等级属性
        /// </summary>
        Dictionary<PropType, double> m_propLevelDic = new Dictionary<PropType, double>();
        /// <summary>
        /// 装备属性
        /// </summary>
        Dictionary<PropType, double> m_propEquipmentDic = new Dictionary<PropType, double>();
        /// <summary>
        /// Percentage points from equipment suit bonuses, read by GetAllPercentValue.
        /// </summary>
        Dictionary<PropType, double> m_propEquipmentPercentDic = new Dictionary<PropType, double>();
        /// <summary>
        /// 阶级属性
        /// </summary>
        Dictionary<PropType, double> m_propStageDic = new Dictionary<PropType, double>();
        /// <summary>
        /// 升星属性
        /// </summary>
        Dictionary<PropType, double> m_propStarDic = new Dictionary<PropType, double>();
        /// <summary>
        /// 其他属性
        /// </summary>
        Dictionary<PropType, double> m_propOtherAttrDic = new Dictionary<PropType, double>();
        /// <summary>
        /// 公会科技属性
        /// </summary>
        Dictionary<PropType, double> m_propSociatyTecDic = new Dictionary<PropType, double>();
        /// <summary>
        /// 点将影响的值
        /// </summary>
        Dictionary<PropType, double> m_propMagicDragonDic = new Dictionary<PropType, double>();
        /// <summary>
        /// 点将影响的值加成比例 
        /// </summary>
        Dictionary<PropType, double> m_propMagicDragonPercentDic = new Dictionary<PropType, double>();
        /// <summary>
        /// 战争模拟器点将影响属性(带点将头衔的可以加成)
        /// </summary>
        Dictionary<PropType, double> m_propMagicDragonBattleDic = new Dictionary<PropType, double>();
        /// <summary>
        /// 战争模拟器点将影响比例属性(带点将头衔的可以加成)
        /// </summary>
        Dictionary<PropType, double> m_propMagicDragonBattlePercentDic = new Dictionary<PropType, double>();
        /// <summary>
        /// 名将殿影响比例属性
        /// </summary>
        Dictionary<PropType, double> m_propHeroPalacePercentDic = new Dictionary<PropType, double>();
        /// <summary>
        /// 兵种属性修改
        /// </summary>
        Dictionary<PropType, double> m_propSoldierDic = new Dictionary<PropType, double>();
        /// <summary>
        /// Percentage points from soldier attributes, read by GetAllPercentValue.
        /// </summary>
        Dictionary<PropType, double> m_propSoldierPercentDic = new Dictionary<PropType, double>();

        /// <summary>
        /// 官衔属性Mark
        /// </summary>
        Dictionary<PropType, double> m_propOfficialDic = new Dictionary<PropType, double>();

        /// <summary>
        /// 武将技能属性集合
        /// </summary>
        Dictionary<PropType, double> m_propSkillDic = new Dictionary<PropType, double>();

        /// <summary>
        /// Percentage points from open skills, read by GetAllPercentValue.
        /// </summary>
        Dictionary<PropType, double> m_propSkillPercentDic = new Dictionary<PropType, double>();



        /// <summary>
        /// 生命
        /// </summary>
        public double CurrentHP_Battle
        {
            get
            {
                PropType type = PropType.hp;
                // Example: originalHP 20000000 and growth 1000000 at Lv 5 give (20000000 +
                // 4000000) * 0.0001 = 2400. Fixed 100 makes 2500, and 0.2 + 0.1 of percent bonuses
                // give 2500 * 1.3 = 3250.
                double baseValue = (baseConfig.originalHP + baseConfig.HPGrowUpValue[Star - 1] * (Lv - 1)) * 0.0001;
                //固定值
                double fixValue = GetFixedPropValue(type) + GetAddBattleFixedPropValue(type);
                //百分比
                double value = 0;
                value = (baseValue + fixValue) * (1 + GetAllPercentValue(type) + GetAddBattlePercentValue(type));
                return value;
            }
        }
        /// <summary>
        /// 物理攻击
        /// </summary>
        public double RoleAttack_Battle
        {
            get
            {
                PropType type = PropType.attack;
                // Same shape as CurrentHP_Battle: base plus growth, plus normal and battle fixed
                // values, times one plus both percent sums.
                double baseValue = (baseConfig.originalRoleAttack + baseConfig.AttackGrowUpValue[Star - 1] * (Lv - 1)) * 0.0001;
                //固定值
                double fixValue = GetFixedPropValue(type) + GetAddBattleFixedPropValue(type);
                //百分比
                double value = 0;
                value = (baseValue + fixValue) * (1 + GetAllPercentValue(type) + GetAddBattlePercentValue(type));
                return value;
            }
        }
        /// <summary>
        /// 物理防御
        /// </summary>
        public double RoleDefence_Battle
        {
            get
            {
                PropType type = PropType.defence;
                // Same shape as CurrentHP_Battle, using defence growth.
                double baseValue = (baseConfig.originalRoleDefence + baseConfig.defenceGrowUpValue[Star - 1] * (Lv - 1)) * 0.0001;
                //固定值
                double fixValue = GetFixedPropValue(type) + GetAddBattleFixedPropValue(type);
                //百分比
                double value = 0;
                value = (baseValue + fixValue) * (1 + GetAllPercentValue(type) + GetAddBattlePercentValue(type));
                return value;
            }
        }
        /// <summary>
        /// 兵种攻击
        /// </summary>
        public double SoldierAttack_Battle
        {
            get
            {
                // Soldier attack has no base or growth term; it comes entirely from fixed sources
                // such as the soldier dictionary, scaled by the percent sums.
                PropType type = PropType.s_attack;
                //固定值
                double fixValue = GetFixedPropValue(type) + GetAddBattleFixedPropValue(type);
                //百分比
                double value = 0;
                value = (fixValue) * (1 + GetAllPercentValue(type) + GetAddBattlePercentValue(type));
                return value;
            }
        }
        /// <summary>
        /// 兵种防御
        /// </summary>
        public double SoldierDefence_Battle
        {
            get
            {
                PropType type = PropType.s_defence;
                //固定值
                double fixValue = GetFixedPropValue(type) + GetAddBattleFixedPropValue(type);
                //百分比
                double value = 0;
                value = (fixValue) * (1 + GetAllPercentValue(type) + GetAddBattlePercentValue(type));
                return value;
            }
        }
        /// <summary>
        /// 最大兵力
        /// </summary>
        public int MaxSoldierCount_Battle
        {
            get
            {
                // Same base-growth formula as MaxSoldierCount, plus battle bonuses. The cast to
                // int truncates; for example, 1234.9 becomes 1234.
                PropType type = PropType.soldier_num;
                //基础值
                double baseValue = (baseConfig.originalMaxSoldierCount + baseConfig.MaxSoldierCountGrowUpValue[Star - 1] * (Lv - 1)) * 0.0001;
                //固定值
                double fixValue = GetFixedPropValue(type) + GetAddBattleFixedPropValue(type);
                //百分比
                double value = (baseValue + fixValue) * (1 + GetAllPercentValue(type) + GetAddBattlePercentValue(type));
                return (int)value;
            }
        }

        /// <summary>
        /// 暴击几率
        /// </summary>
        public double Crit_Battle
        {
            get
            {
                PropType type = PropType.crit;
                // DragonWisdom * 4 is added before the multiplier, so the percent bonuses scale it
                // here. In Crit it is added after.
                double fixValue = GetFixedPropValue(type) + GetAddBattleFixedPropValue(type)+ GetFixedPropValue(PropType.DragonWisdom) * 4;
                
                //百分比
                double value = 0;
                value = fixValue * (1 + GetAllPercentValue(type) + GetAddBattlePercentValue(type));
                double temp = GetFixedPropValue(PropType.DragonWisdom) * 4;
                return value;
            }
        }
        /// <summary>
        /// 韧性
        /// </summary>
        public double Tenacity_Battle
        {
            get
            {
                PropType type = PropType.tenacity;
                // DragonWill * 4 goes in before the multiplier, the reverse of Tenacity.
                double fixValue = GetFixedPropValue(type) + GetAddBattleFixedPropValue(type) + GetFixedPropValue(PropType.DragonWill) * 4;
               
                //百分比
                double value = 0;
                value = fixValue * (1 + GetAllPercentValue(type) + GetAddBattlePercentValue(type));
                return value;
            }
        }
        /// <summary>
        /// 暴击系数
        /// </summary>
        public double CritRate_Battle
        {
            get
            {
                PropType type = PropType.CritRate;
                //固定值
                double fixValue = GetFixedPropValue(type);
                //百分比
                double value = 0;
                value = fixValue * (1 + GetAllPercentValue(type) + GetAddBattlePercentValue(type));
                return value;
            }
        }
        /// <summary>
        /// 暴击减免
        /// </summary>
        public double CritRateDefence_Battle
        {
            get
            {
                PropType type = PropType.CritRateDefence;
                //固定值
                double fixValue = GetFixedPropValue(type);
                //百分比
                double value = 0;
                value = fixValue * (1 + GetAllPercentValue(type) + GetAddBattlePercentValue(type));
                return value;
            }
        }
        /// <summary>
        /// 物理减伤
        /// </summary>
        public double PugongReduction_Battle
        {
            get
            {
                PropType type = PropType.PugongReduction;
                // A fraction, not scaled by a base. DragonBody adds 0.003 per point; for example,
                // 10 points add 0.03.
                double value = GetAllPercentValue(type) + GetAddBattlePercentValue(type);
                value += GetFixedPropValue(PropType.DragonBody) * 0.003;
                return value;
            }
        }
        /// <summary>
        /// 物理增伤
        /// </summary>
        public double PugongRate_Battle
        {
            get
            {
                PropType type = PropType.PugongRate;
                // As PugongReduction_Battle, with DragonPower adding 0.003 per point.
                double value = GetAllPercentValue(type) + GetAddBattlePercentValue(type);
                value += GetFixedPropValue(PropType.DragonPower) * 0.003;
                return value;
            }
        }
        /// <summary>
        /// 技能减伤
        /// </summary>
        public double SkillReduction_Battle
        {
            get
            {
                PropType type = PropType.SkillReduction;
                // Sum of both percent fractions with no fixed part.
                return GetAllPercentValue(type) + GetAddBattlePercentValue(type);
            }
        }
        /// <summary>
        /// 技能增伤
        /// </summary>
        public double SkillRate_Battle
        {
            get
            {
                PropType type = PropType.SkillRate;
                // Sum of both percent fractions with no fixed part.
                return GetAllPercentValue(type) + GetAddBattlePercentValue(type);
            }
        }
        /// <summary>
        /// 命中
        /// </summary>
        public double Hit_Battle
        {
            get
            {
                PropType type = PropType.hit;
                // Unlike Hit, which returns the fixed sum alone, this applies both percent
                // multipliers.
                double fixValue = GetFixedPropValue(type) + GetAddBattleFixedPropValue(type) ;
                //百分比
                double value = 0;
                value = fixValue * (1 + GetAllPercentValue(type) + GetAddBattlePercentValue(type));
                return value;
            }
        }
        /// <summary>
        /// 闪避
        /// </summary>
        public double Dodge_Battle
        {
            get
            {
                PropType type = PropType.dodge;
                // Unlike Dodge, this applies both percent multipliers.
                double fixValue = GetFixedPropValue(type) + GetAddBattleFixedPropValue(type);
                //百分比
                double value = 0;
                value = fixValue * (1 + GetAllPercentValue(type) + GetAddBattlePercentValue(type));
                return value;
            }
        }

        /// <summary>
        /// 生命
        /// </summary>
        public double CurrentHP
        {
            get
            {
                PropType type = PropType.hp;
                // Non-battle counterpart of CurrentHP_Battle; the value is cached in m_hp.
                // Example: base 2400, fixed 100 and 20 percent give 2500 * 1.2 = 3000.
                double baseValue = (baseConfig.originalHP + baseConfig.HPGrowUpValue[Star-1] * (Lv-1)) * 0.0001;
                //固定值
                double fixValue = GetFixedPropValue(type);
                //百分比
                m_hp = (baseValue + fixValue) * (1 + GetAllPercentValue(type));
                return m_hp;
            }
        }
        /// <summary>
        /// 物理攻击
        /// </summary>
        public double RoleAttack
        {
            get
            {
                PropType type = PropType.attack;
                // Non-battle attack: base plus growth plus fixed, times one plus
                // GetAllPercentValue.
                double baseValue = (baseConfig.originalRoleAttack + baseConfig.AttackGrowUpValue[Star - 1] * (Lv-1)) * 0.0001;
                //固定值
                double fixValue = GetFixedPropValue(type);
                //百分比
                m_attack = (baseValue + fixValue) * (1 + GetAllPercentValue(type));
                return m_attack;
            }
        }
        /// <summary>
        /// 物理防御
        /// </summary>
        public double RoleDefence
        {
            get
            {
                PropType type = PropType.defence;
                // Non-battle defence, same formula with defence growth.
                double baseValue = (baseConfig.originalRoleDefence + baseConfig.defenceGrowUpValue[Star-1] * (Lv-1)) * 0.0001;
                //固定值
                double fixValue = GetFixedPropValue(type);
                //百分比
                m_defence = (baseValue + fixValue) * (1 + GetAllPercentValue(type));
                return m_defence;
            }
        }
        /// <summary>
        /// 兵种攻击
        /// </summary>
        public double SoldierAttack
        {
            get
            {
                // Fixed soldier attack scaled by normal percentages only.
                PropType type = PropType.s_attack;
                //固定值
                double fixValue = GetFixedPropValue(type);
                //百分比
                m_soldierAttack = (fixValue) * (1 + GetAllPercentValue(type));
                return m_soldierAttack;
            }
        }
        /// <summary>
        /// 兵种防御
        /// </summary>
        public double SoldierDefence
        {
            get
            {
                // Fixed soldier defence scaled by normal percentages only.
                PropType type = PropType.s_defence;
                //固定值
                double fixValue = GetFixedPropValue(type);
                //百分比
                m_soldierDefence = (fixValue) * (1 + GetAllPercentValue(type));
                return m_soldierDefence;
            }
        }
        /// <summary>
        /// 暴击几率
        /// </summary>
        public double Crit
        {
            get
            {
                PropType type = PropType.crit;
                // The DragonWisdom term is added after the multiplier, so percentages do not scale
                // it. Example: fixed 50, percent 0.2, DragonWisdom 10 give 60 + 40 = 100.
                m_crit = GetFixedPropValue(type) * (1 + GetAllPercentValue(type))+ GetFixedPropValue(PropType.DragonWisdom) * 4;
                return m_crit;
            }
        }
        /// <summary>
        /// 韧性
        /// </summary>
        public double Tenacity
        {
            get
            {
                PropType type = PropType.tenacity;
                // Same shape as Crit, with DragonWill.
                m_tenacity = GetFixedPropValue(type) * (1 + GetAllPercentValue(type)) + GetFixedPropValue(PropType.DragonWill) * 4;
                return m_tenacity;
            }
        }
        /// <summary>
        /// 暴击系数
        /// </summary>
        public double CritRate
        {
            get
            {
                PropType type = PropType.CritRate;
                // Fixed crit damage multiplied by one plus the percent sum.
                m_CritRate = GetFixedPropValue(type) * (1 + GetAllPercentValue(type));
                return m_CritRate;
            }
        }
        /// <summary>
        /// 暴击减免
        /// </summary>
        public double CritRateDefence
        {
            get
            {
                PropType type = PropType.CritRateDefence;
                // Fixed crit reduction multiplied by one plus the percent sum.
                m_CritRateDefence = GetFixedPropValue(type) * (1 + GetAllPercentValue(type));
                return m_CritRateDefence;
            }
        }
        /// <summary>
        /// 攻速
        /// </summary>
        public double AttackSpeed
        {
            get
            {
                // Taken straight from config; no dictionary or percentage modifies attack speed.
                m_AttackSpeed = baseConfig.AttackSpeed;
                return m_AttackSpeed;
            }
        }
        /// <summary>
        /// 移动速度
        /// </summary>
        public double MoveSpeed
        {
            get
            {
                PropType type = PropType.moveSpeed;
                // Only the bonus part is scaled by percentages; the config base is added unscaled.
                // Example: base 2, fixed 1, percent 0.5 give 2 + 1.5 = 3.5.
                double baseValue = baseConfig.moveSpeed * 0.0001;
                double fValue = GetFixedPropValue(type) * (1 + GetAllPercentValue(type));
                m_MoveSpeed = baseValue + fValue;
                return m_MoveSpeed;
            }
        }
        /// <summary>
        /// 攻击距离
        /// </summary>
        public double AttackRange
        {
            get
            {
                PropType type = PropType.attackRange;
                // Same base-plus-scaled-bonus shape as MoveSpeed.
                double baseValue = baseConfig.attackRange * 0.0001;
                double fValue = GetFixedPropValue(type) * (1 + GetAllPercentValue(type));
                m_AttackRange = baseValue + fValue;
                return m_AttackRange;
            }
        }
        /// <summary>
        /// 怒气回复速度
        /// </summary>
        public double AngerSpeed
        {
            get
            {
                PropType type = PropType.angerSpeed;
                // Same base-plus-scaled-bonus shape as MoveSpeed.
                double baseValue = baseConfig.angerSpeed * 0.0001;
                double fValue = GetFixedPropValue(type) * (1 + GetAllPercentValue(type));
                m_AngerSpeed = baseValue + fValue;
                return m_AngerSpeed;
            }
        }
        /// <summary>
        /// 怒气
        /// </summary>
        public double Anger
        {
            get
            {
                PropType type = PropType.anger;
                // Computes the base from config again rather than reading m_propBaseDic[anger],
                // which holds the same scaled value.
                double baseValue = baseConfig.originalAnger * 0.0001;
                double fValue = GetFixedPropValue(type) * (1 + GetAllPercentValue(type));
                m_Anger = baseValue + fValue;
                return m_Anger;
            }
        }
        /// <summary>
        /// 物理减伤
        /// </summary>
        public double PugongReduction
        {
            get
            {
                PropType type = PropType.PugongReduction;
                // A fraction built from percentages, plus 0.003 per DragonBody point.
                m_PugongReduction = GetAllPercentValue(type);
                m_PugongReduction += GetFixedPropValue(PropType.DragonBody) * 0.003;
                return m_PugongReduction;
            }
        }
        /// <summary>
        /// 物理增伤
        /// </summary>
        public double PugongRate
        {
            get
            {
                PropType type = PropType.PugongRate;
                // A fraction built from percentages, plus 0.003 per DragonPower point.
                m_PugongRate = GetAllPercentValue(type);
                m_PugongRate += GetFixedPropValue(PropType.DragonPower) * 0.003;
                return m_PugongRate;
            }
        }
        /// <summary>
        /// 技能减伤
        /// </summary>
        public double SkillReduction
        {
            get
            {
                PropType type = PropType.SkillReduction;
                // Percent fraction only.
                m_SkillReduction = GetAllPercentValue(type);
                return m_SkillReduction;
            }
        }
        /// <summary>
        /// 技能增伤
        /// </summary>
        public double SkillRate
        {
            get
            {
                PropType type = PropType.SkillRate;
                // Percent fraction only.
                m_SkillRate = GetAllPercentValue(type);
                return m_SkillRate;
            }
        }
        /// <summary>
        /// 吸血
        /// </summary>
        public double Vampire
        {
            get
            {
                PropType type = PropType.Vampire;
                // Percent fraction only.
                m_Vampire = GetAllPercentValue(type);
                return m_Vampire;
            }
        }
        public double Hit
        {
            get
            {
                // Fixed sum only; no percent multiplier is applied to hit here.
                m_hit = GetFixedPropValue(PropType.hit);
                return m_hit;
            }
        }
        public double Dodge
        {
            get
            {
                // Fixed sum only; no percent multiplier is applied to dodge here.
                m_dodge = GetFixedPropValue(PropType.dodge);
                return m_dodge;
            }
        }
        //临时的属性
        public double attackRange
        {
            get
            {
                m_dodge = GetFixedPropValue(PropType.dodge);
                return m_dodge;
            }
        }
        /// <summary>
        /// 最大兵力
        /// </summary>
        public int MaxSoldierCount
        {
            get
            {
                PropType type = PropType.soldier_num;
                // Same formula as CurrentHP with soldier count growth. The fixed part includes
                // WarHallModel's bonus, and the int cast truncates.
                double baseValue = (baseConfig.originalMaxSoldierCount + baseConfig.MaxSoldierCountGrowUpValue[Star - 1] * (Lv - 1)) * 0.0001;
                //固定值
                double fixValue = GetFixedPropValue(type);
                //百分比
                double value = (baseValue + fixValue) * (1 + GetAllPercentValue(type));
                m_maxSoldierCount = (int)value;
                return m_maxSoldierCount;
            }
        } 
        /// <summary>
        /// 闪避概率
        /// </summary>
        public double Avoidence
        {
            get
            {
                return m_avoidence;
            }
        }
        #endregion
        /// <summary>
        /// 检查是否可以提升等级
        /// </summary>
        /// <returns></returns>
        public bool CheckUpLevel()
        {
            //是否达到可升级等级
            if (PlayerModel.Inst.GetHeroLvLimit() <= Lv)
            {
                return false;
            }
            //是否拥有足够的经验池资源
            long resExp = PlayerModel.Inst.GetCoinCount(ResType.Res_HeroCardExpPool);
            // An empty or negative experience pool rules out an upgrade before any table lookup.
            if (resExp <= 0)
            {
                return false;
            }
            //计算升级后的经验

            long expAfterLvUp = m_exp + resExp;
            // Adds the whole pool to current experience and checks whether that reaches a higher
            // level. Example: 900 experience plus a pool of 200 crosses a level boundary at 1000.
            // The Exp setter's cap is not applied here.
            int lv = GameUtils.ExpToLv<RoleExpConfig>(HonorCore.Config.ConfigManager.Instance.GetConfigSidDic<RoleExpConfig>(), expAfterLvUp);
            //是否等级不一致，等级不一直则不能升级
            return lv > Lv;
        }
        #region[天赋]

        /// <summary>
        /// 添加天赋
        /// </summary>
        /// <param name="sid"></param>
        public void OnAddStageCell(long sid)
        {
            // Duplicates are rejected with a warning. Attributes are not refreshed, so
            // OnUpdateProp(PropModelType.Stage) is needed for the cell's bonus to count.
            if (m_stageCellList.Contains(sid))
            {
                HonorCore.Log.Warning("发现相同天赋Sid");
                return;
            }
            m_stageCellList.Add(sid);
        }

        /// <summary>
        /// 是否为最大阶级
        /// </summary>
        /// <returns></returns>
        public bool IsMaxStage()
        {
            bool ret = false;
            // Stage at or above the configured maximum counts as maximal.
            ret = Stage >= baseConfig.maxStageCount ? true : false;
            return ret;
        }

        /// <summary>
        /// 检查天赋是否激活
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public bool IsStageCellActived(long sid)
        {
            return m_stageCellList.Contains(sid);
        }

        /// <summary>
        /// 是否所有天赋全部激活
        /// </summary>
        /// <returns></returns>
        public bool IsAllStageCellActived()
        {
            // Cells required by the current stage's config must all be in m_stageCellList. The
            // stage config must exist, or reading Condition throws.
            bool ret = true;
            int nStage = Stage;
            nStage = nStage > this.MaxStage ? this.MaxStage : nStage;
            RiseStageConfig config = this.GetCurRiseStageConfig(nStage);
            long[] array = config.Condition;

            for (int i = 0; i < array.Length; i++)
            {
                if (!m_stageCellList.Contains(array[i]))
                {
                    ret = false;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// 检查天赋是否可激活
        /// 材料足够
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public bool CanActiveStageCell(long sid)
        {
            // Rejects at max stage and for a cell already active. Then money and each item cost
            // are checked against current holdings.
            if(IsMaxStage())
            {
                return false;
            }

            bool ret = true;
            if (m_stageCellList.Contains(sid))
            {
                return false;
            }
            RiseStageCellConfig cConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(sid);
            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, cConfig.Money))
            {
                ret = false;
                return ret;
            }
            // Each cost row is [item sid, count]. A missing bag entry counts as not enough.
            for (int i = 0; i < cConfig.CostPropArray.Length; i++)
            {
                ItemData itemData = BagManager.Inst.GetItemDataBySid(cConfig.CostPropArray[i][0]);
                if (itemData == null)
                {
                    ret = false;
                    return false;
                }
                if (itemData.count < (int)cConfig.CostPropArray[i][1])
                {
                    ret = false;
                    return false;
                }
            }
            return ret;
        }

        /// <summary>
        /// 检查升阶
        /// 等级足够
        /// </summary>
        /// <returns></returns>
        public bool CanRiseStage(bool bNeedLog = true)
        {
            //到最高阶了
            if (IsMaxStage())
            {
                // Checks run in order: max stage, player level, hero level, required cells, money.
                // Warnings are logged only when bNeedLog is true.
                return false;
            }
            bool ret = true;

            int nStage = Stage;

            nStage = nStage > this.MaxStage ? this.MaxStage : nStage;

            RiseStageConfig config = this.GetCurRiseStageConfig(nStage);
            long[] array = config.Condition;

            if (PlayerModel.Inst.Lv < config.PlayerLevel)
            {
                if (bNeedLog)
                {
                    HonorCore.Log.Warning("玩家等级不足");
                }

                return false;
            }
            if (Lv < config.HeroLevel)
            {
                if (bNeedLog)
                {
                    HonorCore.Log.Warning("武将等级不足");
                }

                return false;
            }
          
            // A missing cell clears ret and stops the scan, but the money check below still runs
            // and may log before false is returned.
            for (int i = 0; i < array.Length; i++)
            {
                if (!m_stageCellList.Contains(array[i]))
                {
                    if (bNeedLog)
                    {
                        HonorCore.Log.Warning(Lang.get("ActiveAllStageCell"));
                    }
                    ret = false;
                    break;
                }
            }

            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, config.Money))
            {
                if (bNeedLog)
                {
                    HonorCore.Log.Warning("升阶材料不足");
                }
                ret = false;
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// 升阶能否升级
        /// </summary>
        /// <returns></returns>
        public RiseStageLimitType GetRiseStageLimitType()
        {
            //到最高阶了
            if (IsMaxStage())
            {
                // Returns the first failing reason, in the same order CanRiseStage checks them.
                // end means nothing blocks the rise.
                return RiseStageLimitType.MaxLevel;
            }
            int nStage = Stage;

            nStage = nStage > this.MaxStage ? this.MaxStage : nStage;

            RiseStageConfig config = this.GetCurRiseStageConfig(nStage);
            long[] array = config.Condition;

            if (PlayerModel.Inst.Lv < config.PlayerLevel)
            {
                return RiseStageLimitType.PlayerLevel;
            }
            if (Lv < config.HeroLevel)
            {
                return RiseStageLimitType.HeroLevel;
            }

            for (int i = 0; i < array.Length; i++)
            {
                if (!m_stageCellList.Contains(array[i]))
                {
                    return RiseStageLimitType.StageCell;
                }
            }

            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, config.Money))
            {
                return RiseStageLimitType.Material;
            }
            return RiseStageLimitType.end;
        }

        /// <summary>
        /// 所有天赋可升级（显示提示标识）
        /// </summary>
        /// <returns></returns>
        public bool CanOneKeyActiveStage()
        {
            // Each remaining cell is checked on its own against current money and items; costs are
            // not summed across cells, unlike CanOneKeyRiseStage.
            if (IsMaxStage())
            {
                return false;
            }
            bool ret = true;
            var idArray = GetRemainStageCell();
            for (int id = 0; id < idArray.Count; id++)
            {
                RiseStageCellConfig cConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(idArray[id]);
                if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, cConfig.Money))
                {
                    ret = false;
                    return ret;
                }
                for (int i = 0; i < cConfig.CostPropArray.Length; i++)
                {
                    ItemData itemData = BagManager.Inst.GetItemDataBySid(cConfig.CostPropArray[i][0]);
                    if (itemData == null)
                    {
                        ret = false;
                        return false;
                    }
                    if (itemData.count < (int)cConfig.CostPropArray[i][1])
                    {
                        ret = false;
                        return false;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 一键升阶是否可行
        /// </summary>
        public bool CanOneKeyRiseStage(bool _NeedLog = true)
        {
            // Clamping to MaxStage and then testing >= MaxStage rejects any hero already at the
            // top stage.
            bool ret = true;
           
            int nStage = Stage;

            nStage = nStage > this.MaxStage ? this.MaxStage : nStage;
            if (nStage >= MaxStage)
            {
                return false;
            }
            RiseStageConfig config = this.GetCurRiseStageConfig(nStage);
            if (config == null)
            {
                return false;
            }
            long[] array = config.Condition;
            if (PlayerModel.Inst.Lv < config.PlayerLevel)
            {
                if (_NeedLog)
                {
                    HonorCore.Log.Warning("玩家等级不足");
                }

                return false;
            }
            if (Lv < config.HeroLevel)
            {
                if (_NeedLog)
                {
                    HonorCore.Log.Warning("武将等级不足");
                }

                return false;
            }
            // 拿到缺少的天赋列表
            var idArray = GetRemainStageCell();
            //统计即将消耗的物品列表
            var needItemList = new List<NeedItem>();
            long allMoney = 0;
            for (int id = 0; id < idArray.Count; id++)
            {
                RiseStageCellConfig cConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(idArray[id]);
                //量化消费的资源
                allMoney += cConfig.Money;
                //检查资源是否足够
                for (int i = 0; i < cConfig.CostPropArray.Length; i++)
                {
                    long targetSid = cConfig.CostPropArray[i][0];
                    int count = (int)cConfig.CostPropArray[i][1];
                    AddToNeedList(needItemList, targetSid, count);
                }
            }
            // 统计将要添加的当前N阶的资源
            allMoney = allMoney + config.Money;
            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, (int)allMoney))
            {
                ret = false;
                return ret;
            }
            //用数量相加来判断是否足够
            for (int i = 0; i < needItemList.Count; i++)
            {
                // Each merged requirement must be covered by one bag entry's count.
                ItemData itemData = BagManager.Inst.GetItemDataBySid(needItemList[i].sid);
                if (itemData == null || itemData.count < needItemList[i].NeedCount)
                {
                    return false;
                }
            }
            return ret;
        }

        /// <summary>
        /// 是否所有天赋都已激活 且 具备资源
        /// </summary>
        /// <returns></returns>
        public bool IsCanRiseStage()
        {
            // Requires only stage money and that no required cell is missing; player and hero
            // level are not checked here.
            int nStage = Stage;

            nStage = nStage > this.MaxStage ? this.MaxStage : nStage;
            if (nStage >= MaxStage)
            {
                return false;
            }
            RiseStageConfig config = this.GetCurRiseStageConfig(nStage);
            if (config == null)
            {
                return false;
            }
            int allMoney = config.Money;
            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, allMoney))
            {
                return false;
            }
            // 拿到缺少的天赋列表
            var idArray = GetRemainStageCell();
            if (idArray.Count > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取阶段未激活的
        /// </summary>
        /// <returns></returns>
        public List<long> GetRemainStageCell()
        {
            // Returns the current stage's required cells that are not yet active, in config order.
            // The list is empty if no stage config exists.
            List<long> ret = new List<long>();
            int nStage = Stage;

            //没考虑满阶的状态
            nStage = nStage > this.MaxStage ? this.MaxStage : nStage;

            RiseStageConfig config = this.GetCurRiseStageConfig(nStage);
            if (config != null)
            {
                long[] array = config.Condition;

                for (int i = 0; i < array.Length; i++)
                {
                    if (!m_stageCellList.Contains(array[i]))
                    {
                        ret.Add(array[i]);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 可以激活的阶天赋表
        /// </summary>
        public List<long> GetActiveStageCellList()
        {
            // Picks cells greedily in config order. Money is deducted for every cell examined,
            // accepted or not, and items are checked against amounts already set aside in
            // recordDic.
            List<long> ret = new List<long>();
            List<long> list = GetRemainStageCell();
            //叠加资源记录
            Dictionary<long, long> recordDic = new Dictionary<long, long>();
            //叠加资源使用
            long remainingMoney = PlayerModel.Inst.GetCoinCount(ResType.Res_Money);
            for (int i = 0; i < list.Count; i++)
            {
                RiseStageCellConfig cConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(list[i]);
                int needMoney = cConfig.Money;
                // Example: 250 money and three cells at 100 each: the first two are accepted, and
                // the third drives remainingMoney to -50 and is skipped.
                remainingMoney = remainingMoney - needMoney;

                bool fail = false;
                for (int j = 0; j < cConfig.CostPropArray.Length; j++)
                {
                    //要消耗的物品的sid
                    long targetSid = cConfig.CostPropArray[j][0];
                    //要消耗的物品的数量
                    int needCount = (int)cConfig.CostPropArray[j][1];
                    //拿物品
                    ItemData itemData = BagManager.Inst.GetItemDataBySid(targetSid);
                    if (itemData != null)
                    {
                        long existCount = 0;
                        //看是否已经叠加资源消减记录
                        if (recordDic.ContainsKey(targetSid))
                        {
                            existCount = recordDic[targetSid];
                        }
                        // Already reserved amounts are added to this cell's need before comparing
                        // with the bag count.
                        if (itemData.count < existCount + needCount)
                        {
                            fail = true;
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        fail = true;
                        break;
                    }
                }
                // Only accepted cells reserve their items, so later cells see the reduced stock.
                if (remainingMoney >= 0 && !fail)
                {
                    //累加计算资源记录
                    for (int j = 0; j < cConfig.CostPropArray.Length; j++)
                    {
                        long targetSid = cConfig.CostPropArray[j][0];
                        int needCount = (int)cConfig.CostPropArray[j][1];
                        if (recordDic.ContainsKey(targetSid))
                        {
                            recordDic[targetSid] = recordDic[targetSid] + needCount;
                        }
                        else
                        {
                            recordDic.Add(targetSid, needCount);
                        }
                    }
                    ret.Add(list[i]);
                }
            }
            return ret;
        }

        /// <summary>
        /// 是否有可激活的天赋
        /// </summary>
        /// <returns></returns>
        public bool CanActiveStageCell()
        {
            // True as soon as any remaining cell passes CanActiveStageCell.
            List<long> list = GetRemainStageCell();
            for (int i = 0; i < list.Count; i++)
            {
                if (CanActiveStageCell(list[i]))
                {
                    return true;
                }
            }
            return false;
        }

        public RiseStageConfig GetCurRiseStageConfig(int stage)
        {
            // Stages above the configured maximum are clamped, so the last stage's row is reused.
            if (stage > baseConfig.maxStageCount)
            {
                stage = baseConfig.maxStageCount;
            }
            // Id is the concatenation of commanderType, aptitude and stage digits; for example, 3,
            // 12 and 4 give 3124. Returns null when no such row exists.
            string id = (baseConfig.commanderType.ToString() + baseConfig.aptitude.ToString() + stage.ToString());

            long sid = StringUtils.Str2Long(id);
            return HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RiseStageConfig>(sid);
        }
        #endregion

        #region [星]
        /// <summary>
        /// 是否为最大星级
        /// </summary>
        /// <returns></returns>
        public bool IsMaxStar()
        {
            bool ret = false;
            // Star at or above the configured maximum counts as maximal.
            ret = Star >= baseConfig.maxStarCount ? true : false;
            return ret;
        }
        /// <summary>
        /// 升星星阵是否全部激活
        /// </summary>
        /// <returns></returns>
        public bool IsAllStarCellActived()
        {
            // Ten lit cells complete a star, matching the ten rows GetRiseStarConfigList reads per
            // star.
            int needN = 10;
            return StarActionNumber == needN;
        }

        /// <summary>
        /// 是否需要获取武将碎片
        /// </summary>
        /// <returns></returns>
        public bool CheckStarCellIsCanActive()
        {
            //武将碎片
            long resDebris = baseConfig.heroDebrisID;
            // The debris item id comes from the hero config, and the cost is the current star
            // row's CostPropArray count. BagManager must return an item here; there is no null
            // test.
            int numNeeded = 0;
            ItemData itemData = BagManager.Inst.GetItemDataBySid(resDebris);
            numNeeded = GetRiseStarConfig().CostPropArray;
            if(itemData.count >= numNeeded)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 升星星阵可行
        /// </summary>
        /// <returns></returns>
        public bool IsStarCellCanActived()
        {
            bool ret = false;
            //武将碎片
            long resDebris = baseConfig.heroDebrisID;
            //所需数量
            int need = GetRiseStarConfig().CostPropArray;

            // Same debris check as CheckStarCellIsCanActive, with the same requirement that the
            // bag entry exists.
            ItemData item = BagManager.Inst.GetItemDataBySid(resDebris);

            if (item.count >= need)
            {
                ret = true;
            }
            return ret;
        }
        /// <summary>
        /// 检查升星
        /// 材料足够
        /// 最新代码添加金币要够
        /// 玩家等级限制
        /// </summary>
        /// <returns></returns>
        public bool CanRiseStar(bool bNeedLog = true)
        {
            //到最高星了
            if (IsMaxStar())
            {
                // Checks run in order: max star, player level, hero level, all cells lit, money.
                // Messages are logged at Info level when bNeedLog is true.
                return false;
            }
            bool ret = true;
            RiseStarConfig config = this.GetRiseStarConfig();

            if (PlayerModel.Inst.Lv < config.PlayerLevel)
            {
                if (bNeedLog)
                {
                    HonorCore.Log.Info("玩家等级不足");
                }

                return false;
            }
            if (Lv < config.HeroLevel)
            {
                if (bNeedLog)
                {
                    HonorCore.Log.Info("武将等级不足");
                }


                return false;
            }

            if (!IsAllStarCellActived())
            {
                if (bNeedLog)
                {
                    HonorCore.Log.Info("没有全部点亮升星孔");
                }
                // While cells are still unlit, the result is whether enough debris exists to light
                // the next cell; money is not checked on this path.
                return IsStarCellCanActived();
            }

            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, config.Money))
            {
                if (bNeedLog)
                {
                    HonorCore.Log.Info("升星材料不足");
                }

                ret = false;
                return ret;
            }

            return ret;
        }


        /// <summary>
        /// 获取当前星级配置
        /// </summary>
        /// <returns></returns>
        public RiseStarConfig GetRiseStarConfig()
        {
            // Id concatenates commanderType, aptitude, star and lit-cell count; for example, 3,
            // 12, 2 and 5 give 31225. A missing row is logged and null is returned.
            string sid = (baseConfig.commanderType.ToString() + baseConfig.aptitude + Star + StarActionNumber);
            long sid_ = StringUtils.ToLong(sid);
            RiseStarConfig cConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RiseStarConfig>(sid_);

            if (cConfig == null)
            {
                HonorCore.Log.Error("RiseStarConfig 不存在ID:" + sid_);
            }

            return cConfig;
        }

        /// <summary>
        /// 获取当前星级配置
        /// </summary>
        /// <param name="star"></param>
        /// <param name="actStar"></param>
        /// <returns></returns>
        public RiseStarConfig GetRiseStarConfig(int star,int actStar)
        {
            // Same id scheme for an explicit star and lit-cell count.
            string sid = (baseConfig.commanderType.ToString() + baseConfig.aptitude + star + actStar);
            long sid_ = StringUtils.ToLong(sid);
            RiseStarConfig cConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RiseStarConfig>(sid_);

            if (cConfig == null)
            {
                HonorCore.Log.Error("RiseStarConfig 不存在ID:" + sid_);
            }

            return cConfig;
        }
        /// <summary>
        /// 获取星级配置匹配列表（升级提升星界表）
        /// </summary>
        /// <returns></returns>
        public List<RiseStarConfig> GetRiseStarConfigList()
        {
            List<RiseStarConfig> ret = new List<RiseStarConfig>();
            int curStar = 0;
            // At max star the list shows the previous star's rows, so the index stays within
            // configured stars.
            if (Star >= baseConfig.maxStarCount)
            {
                curStar = baseConfig.maxStarCount - 1;
            }
            else
            {
                curStar = Star;
            }

            // Always ten entries; missing rows are logged and added as null, so callers must
            // expect null elements.
            for (int i = 1; i <= 10; i++)
            {
                string sid = (baseConfig.commanderType.ToString() + baseConfig.aptitude + curStar + i);
                long sid_ = StringUtils.ToLong(sid);
                RiseStarConfig cConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RiseStarConfig>(sid_);

                if (cConfig == null)
                {
                    HonorCore.Log.Error("RiseStarConfig 不存在ID:" + sid_);
                }
                ret.Add(cConfig);
            }
            return ret;
        }
        #endregion

        #region [Resolve]
        /// <summary>
        /// 分解返回资源
        /// </summary>
        /// <returns></returns>
        public override List<NeedItem> Resolve()
        {
            // Refund list: cell costs are merged per item sid, and all money is summed into one
            // NeedItem.
            List<NeedItem> resolveRes = new List<NeedItem>();
            long totalNeedMoney = 0;
            // Currently activated cells are counted first, with their money and items.
            for (int i = 0; i < m_stageCellList.Count; i++)
            {
                RiseStageCellConfig cConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(m_stageCellList[i]);
                totalNeedMoney += cConfig.Money;
                for (int j = 0; j < cConfig.CostPropArray.Length; j++)
                {
                    long targetSid = cConfig.CostPropArray[j][0];
                    int count = (int)cConfig.CostPropArray[j][1];
                    AddToNeedList(resolveRes, targetSid, count);
                }
            }
            //阶级数量
            int nStage = Stage;

            // Every stage from 1 up to the current one adds its own money plus the money and items
            // of all cells it requires.
            for (int i = 1; i <= nStage; i++)
            {
                RiseStageConfig cConfig = GetCurRiseStageConfig(i);
                totalNeedMoney += cConfig.Money;
                for (int j = 0; j < cConfig.Condition.Length; j++)
                {
                    RiseStageCellConfig cellConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(cConfig.Condition[j]);
                    totalNeedMoney += cellConfig.Money;
                    for (int k = 0; k < cellConfig.CostPropArray.Length; k++)
                    {
                        long targetSid = cellConfig.CostPropArray[k][0];
                        int count = (int)cellConfig.CostPropArray[k][1];
                        AddToNeedList(resolveRes, targetSid, count);
                    }
                }
            }
            //星级数量
            int nStar = Star;
            for (int i = 1; i <= nStar; i++)
            {
                // Each star's own row; its rows (one per lit-cell count) share the star's Money.
                RiseStarConfig cConfig = GetRiseStarConfig(i, 0);
                totalNeedMoney += cConfig.Money;
            }

            // Money total is emitted under the fixed sid 90005, cast to int, and only when
            // positive.
            var needitem = new NeedItem();
            needitem.sid = 90005;
            needitem.NeedCount = (int)totalNeedMoney;
            if (needitem.NeedCount > 0)
            {
                resolveRes.Add(needitem);
            }

            return resolveRes;
        }
        #endregion
        #region [Rebirth]

        public void RebirthToDefault()
        {
            // Resetting power to -1 makes the next OnUpdateProp from the Exp setter a full
            // refresh. Exp, Stage and Star go through their setters, so events and refreshes fire
            // for each change.
            m_fighting = -1;
            this.Exp = 0;
            this.Stage = 0;
            this.Star = 0;
            m_skillLv = 1;
            // Equipment and cells are cleared after the setters ran, so the final full
            // OnUpdateProp rebuilds attributes and power without them.
            EquipList.Clear();
            m_stageCellList.Clear();
            OnUpdateProp();
        }


        /// <summary>
        /// 重生
        /// </summary>
        /// <returns></returns>
        public List<NeedItem> Rebirth()
        {
            // Like Resolve, but the stage loop counts only stages above the original stage, and
            // experience is returned as items.
            List<NeedItem> resolveRes = new List<NeedItem>();
            long totalNeedMoney = 0;
            for (int i = 0; i < m_stageCellList.Count; i++)
            {
                RiseStageCellConfig cConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(m_stageCellList[i]);
                totalNeedMoney += cConfig.Money;
                for (int j = 0; j < cConfig.CostPropArray.Length; j++)
                {
                    long targetSid = cConfig.CostPropArray[j][0];
                    int count = (int)cConfig.CostPropArray[j][1];
                    AddToNeedList(resolveRes, targetSid, count);
                }
            }
            //阶级数量
            int nStage = Stage - baseConfig.originalStage;
            for (int i = 1; i <= nStage; i++)
            {

                RiseStageConfig cConfig = GetCurRiseStageConfig(i);
                totalNeedMoney += cConfig.Money;
                for (int j = 0; j < cConfig.Condition.Length; j++)
                {
                    RiseStageCellConfig cellConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(cConfig.Condition[j]);
                    totalNeedMoney += cellConfig.Money;
                    for (int k = 0; k < cellConfig.CostPropArray.Length; k++)
                    {
                        long targetSid = cellConfig.CostPropArray[k][0];
                        int count = (int)cellConfig.CostPropArray[k][1];
                        AddToNeedList(resolveRes, targetSid, count);
                    }
                }
            }
            //星级数量
            int nStar = Star;
            for (int i = 1; i <= nStar; i++)
            {
                // Each star's own row; its rows (one per lit-cell count) share the star's Money.
                RiseStarConfig cConfig = GetRiseStarConfig(i, 0);
                totalNeedMoney += cConfig.Money;
            }

            var needitem = new NeedItem();
            needitem.sid = 90005;
            needitem.NeedCount = (int)totalNeedMoney;
            if (needitem.NeedCount > 0)
            {
                resolveRes.Add(needitem);
            }

            //经验换成经验药
            List<NeedItem> list = GameUtils.ExpToProp((int)Exp);
            for (int i = 0; i < list.Count; i++)
            {
                resolveRes.Add(list[i]);
            }

            return resolveRes;
        }
        #endregion
        /// <summary>
        /// 添加到返回资源列表里
        /// </summary>
        /// <param name="needItemList"></param>
        /// <param name="targetSid"></param>
        /// <param name="count"></param>
        void AddToNeedList(List<NeedItem> needItemList, long targetSid, int count)
        {
            // Merges counts into an existing entry with the same sid; otherwise appends a new
            // entry.
            if (needItemList.Exists(v => v.sid == targetSid))
            {
                NeedItem resultItem = needItemList.Find(v => v.sid == targetSid);
                resultItem.NeedCount += count;
            }
            else
            {
                var item = new NeedItem();
                item.sid = targetSid;
                item.NeedCount = count;
                needItemList.Add(item);
            }
        }

        #region[武将评分]
        /// <summary>
        /// 等级评分
        /// </summary>
        int lvSorce;
        void LvSorce()
        {
            // Level score row is keyed directly by the level number.
            RoleExpConfig config = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(Lv);
            lvSorce = config.sorce;
        }
        /// <summary>
        /// 星评分
        /// </summary>
        int starSorce;
        void StarSorce()
        {
            // Star score comes from the current star and lit-cell row.
            starSorce = GetRiseStarConfig().sorce;
        }
        int stageSorce;
        /// <summary>
        /// 阶评分
        /// </summary>
        void StageSorce()
        {
            // At stage 0 the previous stage score is kept, not reset.
            if (Stage > 0)
            {
                stageSorce = GetCurRiseStageConfig(Stage).sorce;
            }
        }
        int equipSorce;
        /// <summary>
        /// 装备评分
        /// </summary>
        void EquipSorce()
        {
            // Each item adds a flat score plus a per-strengthen-level score. Example: scores [50,
            // 10] at strengthen level 3 give 80.
            int sorce = 0;
            List<EquipData> equips = GetEquipmentDataList();
            for (int i = 0; i < equips.Count; i++)
            {
                int[] ss = equips[i].baseConfig.sorce;
                sorce = sorce + ss[0];
                sorce = sorce + ss[1] * equips[i].intersify;
            }
            equipSorce = sorce;
        }
        /// <summary>
        /// 兵种评分
        /// </summary>
        int soldierSorce;
        void SoldierSorce()
        {
            // The soldier score array is indexed by soldier star level and must cover it.
            soldierSorce = SoldierInfo.config.sorce[SoldierInfo.StarLv];
        }
        /// <summary>
        /// 技能评分
        /// </summary>
        int skillSorce;
        void SkillSorce()
        {
            // Same row split as SkillFight: row 1 for type-2 skills, row 2 for others. Unlike
            // SkillFight, closed skills also count.
            HeroSkillSorceConfig typeTwoConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<HeroSkillSorceConfig>(1);
            HeroSkillSorceConfig otherTypeConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<HeroSkillSorceConfig>(2);
            int sorce = 0;
            for (int i = 0; i < mSkillDatas.Length; i++)
            {
                if ((mSkillDatas[i] != null))
                {
                    if (mSkillDatas[i].baseData.skillType == 2)
                    {
                        if (mSkillDatas[i].Lv > 0)
                        {
                            // Levels past the table use its last entry. Example: table length 5,
                            // Lv 7 uses index 4, and Lv 3 uses index 2.
                            int index = mSkillDatas[i].Lv >= typeTwoConfig.sorce.Length ? typeTwoConfig.sorce.Length - 1 : mSkillDatas[i].Lv - 1;
                            sorce = sorce + typeTwoConfig.sorce[index];
                        }
                    }
                    else
                    {
                        if (mSkillDatas[i].Lv > 0)
                        {
                            int index = mSkillDatas[i].Lv >= otherTypeConfig.sorce.Length ? otherTypeConfig.sorce.Length - 1 : mSkillDatas[i].Lv - 1;
                            sorce = sorce + otherTypeConfig.sorce[index];
                        }
                    }
                }
            }
            skillSorce = sorce;
        }
        /// <summary>
        /// 评分
        /// </summary>
        int mSorce;
        public int Sorce
        {
            get
            {
                // All six partial scores are recomputed on every read, so Sorce reflects current
                // state even without OnUpdateProp.
                LvSorce();
                StarSorce();
                StageSorce();
                EquipSorce();
                SoldierSorce();
                SkillSorce();
                mSorce = lvSorce + starSorce + stageSorce + equipSorce + soldierSorce + skillSorce;
                return mSorce;
            }
        }
        #endregion
        private void GetRole(params object[] args)
        {
        }

        private void OnLvUpdate(params object[] args)
        {
        }

        public double GetPropByType(PropType type)
        {
            // Most integer-like attributes are rounded through float to whole numbers. Types
            // without a case are logged as errors and return 0.
            switch (type)
            {
                case PropType.attack:
                    return Mathf.Round( (float) this.RoleAttack );
                case PropType.defence:
                    return Mathf.Round((float)this.RoleDefence);
                case PropType.hp:
                    return Mathf.Round((float)this.CurrentHP);
                case PropType.soldier_num:
                    return Mathf.Round((float)this.MaxSoldierCount);
                case PropType.crit:
                    return Mathf.Round((float)this.Crit);
                case PropType.hit:
                    return Mathf.Round((float)this.Hit);
                case PropType.dodge:
                    return Mathf.Round((float)this.Dodge);
                case PropType.anger:
                    return Mathf.Round((float)this.Anger);
                case PropType.tenacity:
                    return Mathf.Round((float)this.Tenacity);
                //新增的属性--
                case PropType.AttackSpeed:
                    // Reads the cached m_AttackSpeed field, which holds 0 until the AttackSpeed
                    // getter has run; InitFight and UpdateFighting both read it. The value is
                    // formatted to two decimals and parsed back to round it.
                    return StringUtils.ToDouble(m_AttackSpeed.ToString("f2"));
                case PropType.moveSpeed:
                    return StringUtils.ToDouble(this.MoveSpeed.ToString("f1"));
                case PropType.attackRange:
                    return Mathf.Round((float)this.AttackRange);
                case PropType.angerSpeed:
                    return Mathf.Round((float)this.AngerSpeed);

                case PropType.PugongReduction:
                    return this.PugongReduction;
                case PropType.PugongRate:
                    return this.PugongRate;
                case PropType.SkillReduction:
                    return this.SkillReduction;
                case PropType.SkillRate:
                    return this.SkillRate;
                case PropType.Vampire:
                    return this.Vampire;
                case PropType.s_attack:
                    // Soldier values are rounded to one decimal through string formatting.
                    return StringUtils.ToDouble(this.SoldierAttack.ToString("f1"));
                case PropType.s_defence:
                    return StringUtils.ToDouble(this.SoldierDefence.ToString("f1"));
            }
            HonorCore.Log.Error("没有这个属性" + type);
            return 0;
        }
        /// <summary>
        /// 获取兵种的基础属性+属性id
        /// </summary>
        public List<AttributeEntity> GetSoldierShowAttr(SoldierConfig config, int starLv)
        {
            // Adds six fixed sources (not soldier, official or skill) to the soldier's base
            // attributes, then applies GetAllPercentValue. The int cast truncates the result.
            List<AttributeEntity> list = SoldierInfo.GetSoldierAttributeBase(config, starLv).getAllAttribute();
            double pValue = 0;
            for (int i = 0; i < list.Count; i++)
            {
                pValue = 0;
                pValue = m_propEquipmentDic[list[i].AttrType] + m_propStageDic[list[i].AttrType] + m_propStarDic[list[i].AttrType] + m_propOtherAttrDic[list[i].AttrType] + m_propSociatyTecDic[list[i].AttrType] + m_propMagicDragonDic[list[i].AttrType];
                list[i].UpdataValue(pValue);
                list[i].Value = (int)(list[i].Value * (1 + GetAllPercentValue(list[i].AttrType)));
            }
            return list;
        }
        /// <summary>
        /// 获取兵种的基础属性+属性id
        /// </summary>
        public List<AttributeEntity> GetSoldierShowAttr(int starLv)
        {
            // Uses the hero's current soldier config.
            return GetSoldierShowAttr(SoldierInfo.config, starLv);
        }
      
        /// <summary>
        /// 获取兵种的总属性
        /// </summary>
        public List<AttributeEntity> GetSoldierAllAttr(SoldierConfig config, int starLv)
        {
            // Like GetSoldierShowAttr, but starts from the full soldier attributes and also adds
            // the official dictionary.
            List<AttributeEntity> list = SoldierInfo.GetSoldierAttribute(config, starLv).getAllAttribute();
            double pValue = 0;
            for (int i = 0; i < list.Count; i++)
            {
                pValue = 0;
                pValue = m_propEquipmentDic[list[i].AttrType] + m_propStageDic[list[i].AttrType] + m_propStarDic[list[i].AttrType] + m_propOtherAttrDic[list[i].AttrType] + m_propSociatyTecDic[list[i].AttrType] + m_propMagicDragonDic[list[i].AttrType]+m_propOfficialDic[ list[i].AttrType];
                list[i].UpdataValue(pValue);
                list[i].Value = (int)(list[i].Value * (1 + GetAllPercentValue(list[i].AttrType)));
            }
            return list;
        }

        /// <summary>
        /// 获取兵种的总属性
        /// </summary>
        public List<AttributeEntity> GetSoldierAllAttr(int starLv)
        {
            // Uses the hero's current soldier config.
            return GetSoldierAllAttr(SoldierInfo.config, starLv);
        }

        /// <summary>
        /// 释放数据并注销事件
        /// </summary>
        public void Dispose()
        {
            // Clearing FightingInited lets the next Fighting read run OnUpdateProp again. The
            // event removals match the subscriptions made by Regist.
            FightingInited = false;
            EquipList.Clear();
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemAdd, GetRole);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnLvUpdate, OnLvUpdate);
        }

        public SoldierData SoldierInfo
        {
            get
            {
                // Without a soldier sid, commanderType is used and written back, so IsHaveSoldier
                // reports true after the first read of this property.
                if (m_SoldierSid == 0)
                {
                    m_SoldierSid = baseConfig.commanderType;
                }
                // Rebuilt only when the soldier type changes. The star level is re-synced on every
                // read because SetSoldierStarLv only writes the field.
                if (m_SoldierInfo == null || m_SoldierInfo.config.id != m_SoldierSid)
                {
                    m_SoldierInfo = new SoldierData(m_SoldierSid, m_SoldierStarLv, this.sid, this.uid);
                }
                m_SoldierInfo.StarLv = m_SoldierStarLv;
                return m_SoldierInfo;
            }
        }
        /// <summary>
        /// 是否已经招募兵确认
        /// </summary>
        public bool IsHaveSoldier
        {
            get
            {
                // Non-zero soldier sid; SoldierInfo fills in a default on first read.
                return m_SoldierSid != 0 ? true : false;
            }
        }

        public int SoldierSid
        {
            get
            {
                return m_SoldierSid;
            }
        }

        public int SoldierStarLv
        {
            get
            {
                return m_SoldierStarLv;
            }
        }

        public void SetSoldierSid(int sid)
        {
            // Only stores the sid; attributes are not refreshed, and SoldierInfo rebuilds its
            // cache on the next read.
            this.m_SoldierSid = sid;
        }
        public void SetSoldierStarLv(int lv)
        {
            // Only stores the level; SoldierInfo applies it on the next read.
            this.m_SoldierStarLv = lv;
        }

        public void SetSoldierAwakeLv(int awakeLv)
        {
            this.m_SoldierAwakeLv = awakeLv;
        }
        /// <summary>
        /// 系统内完成武将激活：是否未在编队，未被使用（未在建筑上）的武将
        /// </summary>
        public bool isResidue
        {
            get
            {
                // A hero is free when it is neither in a formation nor linked to a building.
                return !this.IsInFormation && this.LinkBuildingItemData == null;
            }
        }

        /// <summary>
        /// 当前兵力
        /// </summary>
        public int CurrentSoldierCount
        {
            get { return m_currentSoldierCount; }
            set 
            {
                // Changes trigger a refresh (soldier score and both power figures) only once
                // FightingInited is set; earlier changes are stored silently.
                int oldValue = m_currentSoldierCount;
                m_currentSoldierCount = value;
                if (oldValue != m_currentSoldierCount && FightingInited)
                {
                    OnUpdateProp(RoleData.PropModelType.CurrentSoldierCount);
                }
            }
        }

        public int CurrentInjureSoldierCount
        {
            get { return m_currentInjuredSoldierCount; }
            // No refresh; BearLoad reads this value together with the healthy count.
            set { m_currentInjuredSoldierCount = value; }
        }

        /// <summary>
        /// 当前政治威望
        /// </summary>
        public double CurrentPoliticalPower
        {
            // Example: PoliticalPower 50000, growth 1000 at Lv 11 give (50000 + 10000) * 0.0001 =
            // 6.
            get { return (baseConfig.PoliticalPower + baseConfig.PoliticalPowerGrowUp * (Lv - 1)) * 0.0001; }
        }
    }
}
