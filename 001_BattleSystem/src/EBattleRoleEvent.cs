namespace BattleSystem
{
    /// <summary>
    /// 战斗角色事件: results of the fight on a role, mostly for the view and the battle record.
    /// </summary>
    public enum EBattleRoleEvent
    {
        ChangeTarget,       // 目标变化
        RoleDamaged,        // 受到伤害 (role, int damage)
        RoleHealed,         // 受到治疗 (role, caster, int heal)
        RoleDodge,          // 闪避
        RoleTotalAvoidence, // 完全免疫
        RoleBuffed,         // 获得增益
        RoleSkillCast,      // 释放战法 (role, behavior)
        RoleSkillEnd,       // 战法结束
        RoleStarSkillEnd,   // 开场技结束
        RoleDead,           // 死亡
        ShieldAdd,          // 护盾添加
        ShieldConsume,      // 护盾抵消伤害
        ShieldBreak,        // 护盾破碎
        ShieldRemove,       // 护盾移除
        WallBeHurt,         // 城墙受伤
        JumaBeHurt,         // 拒马受伤
        FirstRun,           // 首次冲锋
    }
}
