namespace BattleSystem
{
    /// <summary>
    /// 伤害类型
    /// </summary>
    public enum EAttackType
    {
        Physics,            // 物理(效果)伤害
        Attack,             // 近战普攻
        AttackFar,          // 远程普攻
        StrengthSkill,      // 武力战法
        IntellectSkill,     // 智力战法
        CASTER,
        UNDER_BOUND_DAMAGE,
    }
}
