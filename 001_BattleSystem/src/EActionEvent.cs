namespace BattleSystem
{
    /// <summary>
    /// 行为事件: what a role does or suffers in a fight. Events that many roles listen to are sent
    /// on the scene, the others on the role itself (see BattleAPI.GetEventListeners).
    /// </summary>
    public enum EActionEvent
    {
        BattleStart,            // 战斗开始(第一次交战)
        BattleFight,            // 交战
        ReadyAttackOrSkill,     // 准备攻击或施法
        CastSkill,              // 释放战法
        CastStrategy,           // 释放计谋
        TeamCastStrategy,       // 队友释放计谋
        EnemyCastStrategy,      // 敌方释放计谋
        RageChange,             // 指挥力变化
        Hurt,                   // 造成伤害
        BeHurt,                 // 受到伤害
        BeHurtByStrategy,       // 受到计谋伤害
        BeHit,                  // 被普攻命中
        BeHitBySkill,           // 被技能命中
        AtkBeHit,               // 普攻命中目标
        SkillBeHit,             // 技能命中目标
        BeCrit,                 // 被普攻暴击
        BeCritBySkill,          // 被技能暴击
        AtkBeCrit,              // 普攻暴击目标
        SkillBeCrit,            // 技能暴击目标
        Dodge,                  // 闪避普攻
        DodgeBySkill,           // 闪避技能
        AtkBeDodge,             // 普攻被闪避
        SkillBeDodge,           // 技能被闪避
        Kill,                   // 击杀
        KillChief,              // 击杀武将
        AtkBeKill,              // 普攻击杀
        SkillBeKill,            // 技能击杀
        BeKilled,               // 被击杀
        BeKilledByAtk,          // 被普攻击杀
        BeKilledBySkill,        // 被技能击杀
        WillDeath,              // 即将死亡
        RoleDead,               // 角色死亡
        TeamMemberDead,         // 队友死亡
        EnemyTeamMemberDead,    // 敌方队友死亡
        TeamTroopDead,          // 本方阵士兵死亡
        RefreshPhalanxKillList, // 刷新方阵击杀列表
    }
}
