/*
 * Models character stats as integers keyed by PropType names. AttributeEntity is one stat: a name,
 * an int Value, an optional addition type and a percent flag, built from config string arrays and
 * formatted through GameUtils for display. AttributeClass keeps a running int total per stat.
 * AddAttribute parses type names with Enum.Parse and adds into the matching field,
 * GetAttributeByType reads them back, and the + operator merges two totals into a new instance.
 * getAllAttribute turns the positive totals into AttributeEntity objects and sets the percent flag
 * for the same five stats that IsPercentByType names.
 */
using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorFore;

namespace GameLib
{

    /// <summary>
    /// 属性实体
    /// </summary>
    public class AttributeEntity
    {
        //属性类型值，有单方堆叠属性需要 游戏逻辑枚举
        public int mAttType;
        /// <summary>
        /// PropType name as text. AttrType parses it, and GetAttrTitle uses it as a localization
        /// key.
        /// </summary>
        public string AttributeType;
        //0基础属性，1+百分比属性
        public int Addtype;
        //基础属性值
        public int Value;
        //百分比属性值
        public int AddValue;
        //是否是百分比属性
        public bool isPercent;

        /// <summary>
        /// Percent stats pass Value with a '%' suffix, so GameUtils receives "5%" for Value 5
        /// instead of "5". GetValue and GetAddValueDes follow the same suffix rule.
        /// </summary>
        public string GetValueDes()
        {
            string str = "";
            if (isPercent)
            {
                str = GameUtils.GetValueDes(Value + "%");
            }
            else
            {
                str = GameUtils.GetValueDes(Value.ToString());
            }
            return str;
        }
        /// <summary>
        /// Converts the stored int to a number through GameUtils.GetValue, using the same '%'
        /// suffix rule as GetValueDes.
        /// </summary>
        public double GetValue()
        {
            double result = 0;
            if (isPercent)
            {
                result = GameUtils.GetValue(Value + "%");
            }
            else
            {
                result = GameUtils.GetValue(Value.ToString());
            }
            return result;
        }
        /// <summary>
        /// Formats AddValue, not Value. Every constructor here leaves AddValue at 0.
        /// </summary>
        public string GetAddValueDes()
        {
            string str = "";
            if (isPercent)
            {
                str = GameUtils.GetValueDes(AddValue + "%");
            }
            else
            {
                str = GameUtils.GetValueDes(AddValue.ToString());
            }
            return str;
        }

        /// <summary>
        /// Adds a fractional amount by scaling it to the stored int units: percent stats scale by
        /// 100 and others by 10000, and the cast to int truncates toward zero. Example: 0.25 on a
        /// percent stat adds 25, and 1.5 on a flat stat adds 15000.
        /// </summary>
        public void UpdataValue(double value)
        {
            Value += (int)(isPercent ? ((value * 100)) : ((value * 10000)));
        }
        

        /// <summary>
        /// 一个属性值实体类
        /// </summary>
        /// <param name="attrType">string 类型</param>
        /// <param name="value">值</param>
        public AttributeEntity(string attrType, int value)
        {
            // Only the name and value are set here. Addtype and AddValue keep 0 and isPercent
            // stays false, so callers that need percent formatting set isPercent afterwards, as
            // GetAEntityByType and getAllAttribute do.
            AttributeType = attrType;
            Value = value;
        }

        /// <summary>
        /// Sets every field except isPercent, which stays false whatever addType is.
        /// </summary>
        public AttributeEntity(int attType, string attrType, int addType, int value)
        {
            mAttType = attType;
            AttributeType = attrType;
            Addtype = addType;
            Value = value;
            AddValue = 0;
        }

        /// <summary>
        /// Parses a config row. Two items are read as [type, value], and any other length as
        /// [addType, type, value]. A value string that GameUtils.CheckIsPercentAttr accepts marks
        /// the entity as percent, and only the text before the '%' is parsed.
        /// </summary>
        public AttributeEntity(string[] attrStr , int attType)
        {
            mAttType = attType;
            if (attrStr.Length == 2)
            {
                AttributeType = attrStr[0];
                // Two-item rows carry no addition type, so GetAttrTitle shows the plain stat name.
                Addtype = 0;
                if (GameUtils.CheckIsPercentAttr(attrStr[1]))
                {
                    isPercent = true;
                    // Only the first piece of the split is kept, so "12%" becomes Value 12.
                    string[] t = attrStr[1].Split('%');
                    Value = StringUtils.Str2Int(t[0]);
                }
                else
                {
                    Value = StringUtils.Str2Int(attrStr[1]);
                }
                AddValue = 0;
            }
            else
            {
                // Three-item form: the leading addition type is parsed to int, and GetAttrTitle
                // later uses it to choose the title key.
                Addtype = StringUtils.Str2Int(attrStr[0]);
                AttributeType = attrStr[1];
                
                if (GameUtils.CheckIsPercentAttr(attrStr[2]))
                {
                    string[] t = attrStr[2].Split('%');
                    isPercent = true;
                    Value = StringUtils.Str2Int(t[0]);
                }
                else
                {
                    Value = StringUtils.Str2Int(attrStr[2]);
                }
                AddValue = 0;
            }
        }

        /// <summary>
        /// 获取属性标题，带有概率累积属性的标题
        /// </summary>
        /// <returns></returns>
        public string GetAttrTitle()
        {
            // Addtype 0 shows the plain localized stat name. Any other value uses the key
            // "AdditionType_<n>" and passes the localized stat name to Lang.get as an argument;
            // for example, Addtype 2 looks up "AdditionType_2".
            if (Addtype == 0)
                return Lang.get(AttributeType);
            else
                return Lang.get("AdditionType_" + Addtype, Lang.get(AttributeType));
        }

        /// <summary>
        /// 属性类型
        /// </summary>
        public PropType AttrType
        {
            // The name is parsed again on every read, and a name that is not a PropType member
            // makes Enum.Parse throw.
            get { return (PropType)Enum.Parse(typeof(PropType), AttributeType); }
        }


    }

    /// <summary>
    /// Running totals with one int field per supported PropType, all starting at 0. Values are
    /// stored exactly as given, so percent stats hold whole percent numbers and flat stats hold raw
    /// integers. AddAttribute, GetAttributeByType, getAllAttribute and operator + each list these
    /// fields, so a new stat has to be added to all four.
    /// </summary>
    public class AttributeClass
    {

        /// <summary>
        /// 攻击
        /// </summary>
        int m_AttackBase = 0;

        /// <summary>
        /// 防御
        /// </summary>
        int m_Defence = 0;

        /// <summary>
        /// 魔法攻击
        /// </summary>
        int m_S_AttackBase = 0;

        /// <summary>
        /// 魔法防御
        /// </summary>
        int m_S_DefenceBase = 0;

        /// <summary>
        /// 生命
        /// </summary>
        int m_HpBase = 0;

        /// <summary>
        /// 命中
        /// </summary>
        int m_HitBase = 0;

        /// <summary>
        /// 闪避
        /// </summary>
        int m_DodgeBase = 0;

        /// <summary>
        /// 暴击
        /// </summary>
        int m_CritBase = 0;

        /// <summary>
        /// 韧性 抗暴击
        /// </summary>
        int m_TenacityBase = 0;


        /// <summary>
        /// 暴击概率
        /// </summary>
        int m_CritRateBase = 0;
        /// <summary>
        /// 暴击免疫概率
        /// </summary>
        int m_CritRateDefenceBase = 0;

        /// <summary>
        /// 攻击间隔
        /// </summary>
        int m_AttackSpeedBase = 0;

        /// <summary>
        /// 移动速度
        /// </summary>
        int m_MoveSpeedBase = 0;

        /// <summary>
        /// 攻击距离
        /// </summary>
        int m_AttackRangeBase = 0;

        /// <summary>
        /// 怒气增长速度
        /// </summary>
        int m_AngerSpeedBase = 0;

        int m_AngerBase = 0;

        int m_SoldierNum = 0;

        /// <summary>
        /// harmAdd, PugongReduction, PugongRate, SkillReduction and SkillRate are the stats treated
        /// as percent by IsPercentByType and getAllAttribute. The remaining fields are flat.
        /// </summary>
        int m_HarmAdd = 0;
        int m_PugongReduction = 0;
        int m_PugongRate = 0;
        int m_SkillReduction = 0;
        int m_SkillRate = 0;

        int m_Vampire = 0;

        /// <summary>
        /// Dragon stats. GetMagicDragonAttributeEffect maps each of these four to a config table of
        /// further stats.
        /// </summary>
        private int m_DragonPower;
        private int m_DragonBody;
        private int m_DragonWisdom;
        private int m_DragonWill;


        private int m_MDAnger;//魔龙怒气值
        private int m_MDRageRecoveryRate;//魔龙怒气恢复率
        /// <summary>
        /// Adds each row in turn through the string[] overload. A null or empty outer array adds
        /// nothing.
        /// </summary>
        public void AddAttribute(string[][] attribute)
        {
            if (attribute == null || attribute.Length < 1)
                return;

            for (int i = 0; i < attribute.Length; i++)
            {
                AddAttribute(attribute[i]);
            }
        }

        /// <summary>
        /// 添加属性值 格式如    attr:"AttributeType_1","1%"                    /// </summary>
        public void AddAttribute(string[] attribute)
        {
            // A row has the form [type, value]. Only null or empty is guarded here, so a row needs
            // at least two items.
            if (attribute == null || attribute.Length < 1)
                return;

            int value = 0;

            // Splitting on '%' and keeping the first piece drops any percent sign, so "1%" adds 1
            // and "200" adds 200. The percent flag is not stored; IsPercentByType decides it later
            // from the name.
            string[] t = attribute[1].Split('%');
            value = StringUtils.Str2Int(t[0]);

            AddAttribute(attribute[0], value);
        }

        /// <summary>
        /// 添加属性
        /// </summary>
        /// <param name="type">添加的属性</param>
        /// <param name="value">添加的数值</param>  
        public void AddAttribute(string type, int value)
        {
            // An unknown name makes Enum.Parse throw. A valid PropType that has no case below
            // falls to default and is ignored.
            PropType t_type = (PropType)Enum.Parse(typeof(PropType), type);

            switch (t_type)
            {
                case PropType.attack:
                    m_AttackBase += value;
                    break;
                case PropType.defence:
                    m_Defence += value;
                    break;
                case PropType.s_attack:
                    m_S_AttackBase += value;
                    break;
                case PropType.s_defence:
                    m_S_DefenceBase += value;
                    break;
                case PropType.hp:
                    m_HpBase += value;
                    break;
                case PropType.hit:
                    m_HitBase += value;
                    break;
                case PropType.dodge:
                    m_DodgeBase += value;
                    break;
                case PropType.crit:
                    m_CritBase += value;
                    break;
                case PropType.tenacity:
                    m_TenacityBase += value;
                    break;
                case PropType.CritRate:
                    m_CritRateBase += value;
                    break;
                case PropType.CritRateDefence:
                    m_CritRateDefenceBase += value;
                    break;
                case PropType.AttackSpeed:
                    m_AttackSpeedBase += value;
                    break;
                case PropType.moveSpeed:
                    m_MoveSpeedBase += value;
                    break;
                case PropType.attackRange:
                    m_AttackRangeBase += value;
                    break;
                case PropType.angerSpeed:
                    m_AngerSpeedBase += value;
                    break;
                case PropType.anger:
                    m_AngerBase += value;
                    break;
                case PropType.soldier_num:
                    m_SoldierNum += value;
                    break;
                case PropType.harmAdd:
                    m_HarmAdd += value;
                    break;
                case PropType.PugongReduction:
                    m_PugongReduction += value;
                    break;
                case PropType.PugongRate:
                    m_PugongRate += value;
                    break;
                case PropType.SkillReduction:
                    m_SkillReduction += value;
                    break;
                case PropType.SkillRate:
                    m_SkillRate += value;
                    break;
                case PropType.Vampire:
                    m_Vampire += value;
                    break;
                case PropType.DragonPower:
                    m_DragonPower += value;
                    break;
                case PropType.DragonBody:
                    m_DragonBody += value;
                    break;
                case PropType.DragonWisdom:
                    m_DragonWisdom += value;
                    break;
                case PropType.DragonWill:
                    m_DragonWill += value;
                    break;
                case PropType.MDAnger:
                    m_MDAnger += value;
                    break;
                case PropType.MDRageRecoveryRate:
                    m_MDRageRecoveryRate += value;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 根据类型获取属性值
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public int GetAttributeByType(string type)
        {
            // Uses the same parse rule as AddAttribute, so unknown names throw.
            PropType t_type = (PropType)Enum.Parse(typeof(PropType), type);
            return GetAttributeByType(t_type);
        }

        public int GetAttributeByType(PropType type)
        {
            // Starts at 0, so PropType members without a case read as 0.
            int result = 0;
            switch (type)
            {
                case PropType.attack:
                    result = m_AttackBase;
                    break;
                case PropType.defence:
                    result = m_Defence;
                    break;
                case PropType.s_attack:
                    result = m_S_AttackBase;
                    break;
                case PropType.s_defence:
                    result = m_S_DefenceBase;
                    break;
                case PropType.hp:
                    result = m_HpBase;
                    break;
                case PropType.hit:
                    result = m_HitBase;
                    break;
                case PropType.dodge:
                    result = m_DodgeBase;
                    break;
                case PropType.crit:
                    result = m_CritBase;
                    break;
                case PropType.tenacity:
                    result = m_TenacityBase;
                    break;
                case PropType.CritRate:
                    result = m_CritRateBase;
                    break;
                case PropType.CritRateDefence:
                    result = m_CritRateDefenceBase;
                    break;
                case PropType.AttackSpeed:
                    result = m_AttackSpeedBase;
                    break;
                case PropType.moveSpeed:
                    result = m_MoveSpeedBase;
                    break;
                case PropType.attackRange:
                    result = m_AttackRangeBase;
                    break;
                case PropType.angerSpeed:
                    result = m_AngerSpeedBase;
                    break;
                case PropType.anger:
                    result = m_AngerBase;
                    break;
                case PropType.soldier_num:
                    result = m_SoldierNum;
                    break;
                case PropType.harmAdd:
                    result = m_HarmAdd;
                    break;
                case PropType.PugongReduction:
                    result = m_PugongReduction;
                    break;
                case PropType.PugongRate:
                    result = m_PugongRate;
                    break;
                case PropType.SkillReduction:
                    result = m_SkillReduction;
                    break;
                case PropType.SkillRate:
                    result = m_SkillRate;
                    break;
                case PropType.Vampire:
                    result = m_Vampire;
                    break;
                case PropType.DragonPower:
                    result = m_DragonPower;
                    break;
                case PropType.DragonBody:
                    result = m_DragonBody;
                    break;
                case PropType.DragonWisdom:
                    result = m_DragonWisdom;
                    break;
                case PropType.DragonWill:
                    result = m_DragonWill;
                    break;
                case PropType.MDAnger:
                    result = m_MDAnger;
                    break;
                case PropType.MDRageRecoveryRate:
                    result = m_MDRageRecoveryRate;
                    break;
                default:
                    break;
            }
            
            return result;
        }

        /// <summary>
        /// Goes through the string overload, so the enum name must match the strings that
        /// IsPercentByType compares against.
        /// </summary>
        public double GetShowAttributeByType(PropType type)
        {
            return GetShowAttributeByType(type.ToString());
        }
        public double GetShowAttributeByType(string type)
        {
            // Percent stats get a '%' suffix before GameUtils.GetValue. For example, harmAdd 15 is
            // passed as "15%", while hp 15 is passed as "15".
            if (IsPercentByType(type))
            {
                return GameUtils.GetValue(GetAttributeByType(type) + "%");
            }
            else
            {
                return GameUtils.GetValue(GetAttributeByType(type).ToString());
            }
        }


        public bool IsPercentByType(string type)
        {
            // An exact, case-sensitive match on five names. Every other stat, including CritRate
            // and Vampire, counts as flat.
            return type == "harmAdd" || type == "PugongReduction" || type == "PugongRate" || type == "SkillReduction" || type == "SkillRate";
        }

        /// <summary>
        /// 计算魔龙属性
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public AttributeClass GetMagicDragonAttributeEffect(PropType type)
        {
            // Reads the config entry with key 0 and adds its rows for the given dragon stat into a
            // fresh AttributeClass. This instance's own totals are neither read nor changed.
            MagicDragonAttributeConfig c = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MagicDragonAttributeConfig>(0);
            string[][] eff = null;
            AttributeClass attr = new AttributeClass();
            switch (type)
            {
                case PropType.DragonPower:
                    eff = c.DragonPowers;
                    break;
                case PropType.DragonBody:
                    eff = c.DragonBody;
                    break;
                case PropType.DragonWisdom:
                    eff = c.DragonWisdom;
                    break;
                case PropType.DragonWill:
                    eff = c.DragonWill;
                    break;
                // Any other type leaves eff null, so an empty AttributeClass is returned.
                default:
                    break;
            }
            if (eff != null && eff.Length > 0)
            {
                for (int i = 0; i < eff.Length; i++)
                {
                    // The '%' is removed in the config's own row array, so the stored string stays
                    // without the sign after this call. A row such as ["attack","5%"] adds 5 to
                    // attack after StringUtils.ToInt parses it.
                    eff[i][1] = eff[i][1].Replace("%", "");
                    attr.AddAttribute(eff[i][0],StringUtils.ToInt(eff[i][1]));
                }
            }
            
            return attr;
        }

        /// <summary>
        /// 获取单项属性
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public AttributeEntity GetAEntityByType(string type)
        {
            // Builds one entity for one stat. The type string is parsed by GetAttributeByType, so
            // an unknown name throws, and a zero total still returns an entity, unlike
            // getAllAttribute.
            AttributeEntity entity = new AttributeEntity(type, GetAttributeByType(type));
            entity.isPercent = IsPercentByType(type);
            return entity;
        }

        public List<AttributeEntity> getAllAttribute()
        {
            // Only totals above zero become entities, so zero and negative stats are left out. The
            // order follows the checks below, with DragonWill listed before DragonWisdom.
            List<AttributeEntity> list = new List<AttributeEntity>();
            AttributeEntity t_entity = null;
            if (m_AttackBase > 0)
            {
                list.Add(new AttributeEntity(PropType.attack.ToString(), m_AttackBase));
            }
            if (m_Defence > 0)
            {
                list.Add(new AttributeEntity(PropType.defence.ToString(), m_Defence));
            }
            if (m_S_AttackBase > 0)
            {
                list.Add(new AttributeEntity(PropType.s_attack.ToString(), m_S_AttackBase));
            }
            if (m_S_DefenceBase > 0)
            {
                list.Add(new AttributeEntity(PropType.s_defence.ToString(), m_S_DefenceBase));
            }
            if (m_HpBase > 0)
            {
                list.Add(new AttributeEntity(PropType.hp.ToString(), m_HpBase));
            }
            if (m_HitBase > 0)
            {
                list.Add(new AttributeEntity(PropType.hit.ToString(), m_HitBase));
            }
            if (m_DodgeBase > 0)
            {
                list.Add(new AttributeEntity(PropType.dodge.ToString(), m_DodgeBase));
            }
            if (m_CritBase > 0)
            {
                list.Add(new AttributeEntity(PropType.crit.ToString(), m_CritBase));
            }
            if (m_TenacityBase > 0)
            {
                list.Add(new AttributeEntity(PropType.tenacity.ToString(), m_TenacityBase));
            }
            if (m_CritRateBase > 0)
            {
                list.Add(new AttributeEntity(PropType.CritRate.ToString(), m_CritRateBase));
            }
            if (m_CritRateDefenceBase > 0)
            {
                list.Add(new AttributeEntity(PropType.CritRateDefence.ToString(), m_CritRateDefenceBase));
            }
            if (m_AttackSpeedBase > 0)
            {
                list.Add(new AttributeEntity(PropType.AttackSpeed.ToString(), m_AttackSpeedBase));
            }
            if (m_MoveSpeedBase > 0)
            {
                list.Add(new AttributeEntity(PropType.moveSpeed.ToString(), m_MoveSpeedBase));
            }
            if (m_AttackRangeBase > 0)
            {
                list.Add(new AttributeEntity(PropType.attackRange.ToString(), m_AttackRangeBase));
            }
            if (m_AngerSpeedBase > 0)
            {
                list.Add(new AttributeEntity(PropType.angerSpeed.ToString(), m_AngerSpeedBase));
            }
            if (m_AngerBase > 0)
            {
                list.Add(new AttributeEntity(PropType.anger.ToString(), m_AngerBase));
            }
            if (m_SoldierNum > 0)
            {
                list.Add(new AttributeEntity(PropType.soldier_num.ToString(), m_SoldierNum));
            }
            if (m_HarmAdd > 0)
            {
                // t_entity is reused for each percent stat, but each assignment creates a new
                // entity, so entities already in the list are unchanged.
                t_entity = new AttributeEntity(PropType.harmAdd.ToString(), m_HarmAdd);
                t_entity.isPercent = true;
                list.Add(t_entity);
            }
            if (m_PugongReduction > 0)
            {
                t_entity = new AttributeEntity(PropType.PugongReduction.ToString(), m_PugongReduction);
                t_entity.isPercent = true;
                list.Add(t_entity);
            }
            if (m_PugongRate > 0)
            {
                t_entity = new AttributeEntity(PropType.PugongRate.ToString(), m_PugongRate);
                t_entity.isPercent = true;
                list.Add(t_entity);
            }
            if (m_SkillReduction > 0)
            {
                t_entity = new AttributeEntity(PropType.SkillReduction.ToString(), m_SkillReduction);
                t_entity.isPercent = true;
                list.Add(t_entity);
            }
            if (m_SkillRate > 0)
            {
                t_entity = new AttributeEntity(PropType.SkillRate.ToString(), m_SkillRate);
                t_entity.isPercent = true;
                list.Add(t_entity);
            }
            if (m_Vampire > 0)
            {
                list.Add(new AttributeEntity(PropType.Vampire.ToString(), m_Vampire));
            }
            if (m_DragonPower > 0)
            {
                list.Add(new AttributeEntity(PropType.DragonPower.ToString(), m_DragonPower));
            }
            if (m_DragonBody > 0)
            {
                list.Add(new AttributeEntity(PropType.DragonBody.ToString(), m_DragonBody));
            }
            if (m_DragonWill > 0)
            {
                list.Add(new AttributeEntity(PropType.DragonWill.ToString(), m_DragonWill));
            }
            if (m_DragonWisdom > 0)
            {
                list.Add(new AttributeEntity(PropType.DragonWisdom.ToString(), m_DragonWisdom));
            }
            if (m_MDAnger > 0)
            {
                list.Add(new AttributeEntity(PropType.MDAnger.ToString(), m_MDAnger));
            }
            if (m_MDRageRecoveryRate > 0)
            {
                list.Add(new AttributeEntity(PropType.MDRageRecoveryRate.ToString(), m_MDRageRecoveryRate));
            }
            return list;
        }

        /// <summary>
        /// Builds a new instance holding the field-wise sums; neither operand is modified, and both
        /// must be non-null. Example: attack 10 plus attack 5 gives a result with attack 15. A
        /// field left out here reads as 0 in the merged result.
        /// </summary>
        public static AttributeClass operator +(AttributeClass attr1, AttributeClass arrt2)
        {
            AttributeClass result = new AttributeClass();
            result.m_AttackBase = attr1.m_AttackBase + arrt2.m_AttackBase;
            result.m_Defence = attr1.m_Defence + arrt2.m_Defence;
            result.m_S_AttackBase = attr1.m_S_AttackBase + arrt2.m_S_AttackBase;
            result.m_S_DefenceBase = attr1.m_S_DefenceBase + arrt2.m_S_DefenceBase;
            result.m_HpBase = attr1.m_HpBase + arrt2.m_HpBase;
            result.m_HitBase = attr1.m_HitBase + arrt2.m_HitBase;
            result.m_DodgeBase = attr1.m_DodgeBase + arrt2.m_DodgeBase;
            result.m_CritBase = attr1.m_CritBase + arrt2.m_CritBase;
            result.m_TenacityBase = attr1.m_TenacityBase + arrt2.m_TenacityBase;
            result.m_CritRateBase = attr1.m_CritRateBase + arrt2.m_CritRateBase;
            result.m_CritRateDefenceBase = attr1.m_CritRateDefenceBase + arrt2.m_CritRateDefenceBase;
            result.m_AttackSpeedBase = attr1.m_AttackSpeedBase + arrt2.m_AttackSpeedBase;
            result.m_MoveSpeedBase = attr1.m_MoveSpeedBase + arrt2.m_MoveSpeedBase;
            result.m_AttackRangeBase = attr1.m_AttackRangeBase + arrt2.m_AttackRangeBase;
            result.m_AngerSpeedBase = attr1.m_AngerSpeedBase + arrt2.m_AngerSpeedBase;
            result.m_AngerBase = attr1.m_AngerBase + arrt2.m_AngerBase;
            result.m_SoldierNum = attr1.m_SoldierNum + arrt2.m_SoldierNum;
            result.m_HarmAdd = attr1.m_HarmAdd + arrt2.m_HarmAdd;
            result.m_PugongReduction = attr1.m_PugongReduction + arrt2.m_PugongReduction;
            result.m_PugongRate = attr1.m_PugongRate + arrt2.m_PugongRate;
            result.m_SkillReduction = attr1.m_SkillReduction + arrt2.m_SkillReduction;
            result.m_SkillRate = attr1.m_SkillRate + arrt2.m_SkillRate;
            result.m_Vampire = attr1.m_Vampire + arrt2.m_Vampire;
            result.m_DragonPower = attr1.m_DragonPower + arrt2.m_DragonPower;
            result.m_DragonBody = attr1.m_DragonBody + arrt2.m_DragonBody;
            result.m_DragonWisdom = attr1.m_DragonWisdom + arrt2.m_DragonWisdom;
            result.m_DragonWill = attr1.m_DragonWill + arrt2.m_DragonWill;
            result.m_MDAnger = attr1.m_MDAnger + arrt2.m_MDAnger;
            result.m_MDRageRecoveryRate = attr1.m_MDRageRecoveryRate + arrt2.m_MDRageRecoveryRate;

            return result;
        }
    }
}
