namespace BattleSystem
{
    /// <summary>
    /// 角色属性: the index of each stat in BattleRoleData, which keeps one slot per member.
    /// </summary>
    public enum ERoleProperty
    {
        None,
        Hp,                 // 当前血量
        MaxHp,              // 最大血量
        Attack,             // 攻击
        Defense,            // 防御
        AttackSpeed,        // 攻击速度 (attacks per second)
        ReallyAttackSpeed,  // 实际攻击速度
        AttackRange,        // 攻击距离
        MoveSpeed,          // 移动速度
        Rage,               // 当前指挥力
        RageReply,          // 指挥力回复
        MaxRage,            // 最大指挥力
        NowTroops,          // 当前带兵量
        MaxTroops,          // 最大带兵量
        Crit,               // 暴击
        Tenacity,           // 韧性(抗暴)
        CritRate,           // 暴击伤害加成
        CritRateDefence,    // 暴击伤害减免
        Hit,                // 命中
        Dodge,              // 闪避
        PugongRate,         // 普攻伤害加成
        PugongReduction,    // 普攻伤害减免
        SkillRate,          // 技能伤害加成
        SkillReduction,     // 技能伤害减免
        HealFactor,         // 治疗加成
        AffectedHealFactor, // 受治疗加成
        Vampire,            // 吸血
        Toughness,          // 韧性(控制时间减免)
        IgnoreDef,          // 无视防御
        Level,              // 等级
    }
}
