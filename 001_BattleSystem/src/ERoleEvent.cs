namespace BattleSystem
{
    /// <summary>
    /// 角色事件: behaviours, effects and state changes of a scene object.
    /// </summary>
    public enum ERoleEvent
    {
        RoleActivity,       // 启用
        RoleBusy,           // 停用
        StatusChanged,      // 状态标记变化
        BehaviorStart,      // 行为开始
        BehaviorEnd,        // 行为结束
        BehaviorActivity,   // 行为触发技能
        EffectAdd,          // 给目标添加效果 (sent to the caster)
        EffectBeAdd,        // 被添加效果
        EffectStart,        // 效果开始
        EffectEnd,          // 效果结束
        CasterEffectStart,  // 施加的效果开始 (sent to the caster)
        CasterEffectEnd,    // 施加的效果结束 (sent to the caster)
        SendEffect,         // 技能对目标施加效果
        BeSendEffect,       // 被技能施加效果
        CommonAttack,       // 普攻
        BeCommonAttack,     // 被普攻
        OnCommonAttack,     // 普攻出手
        OnCommonBeAttack,   // 普攻被出手
        OnStartMove,        // 开始移动
        OnEndMove,          // 结束移动
        OnChiefStartSkill,  // 统领释放开场技
        ING,                // 技能过程中
        DID,                // 技能完成
        ATTACK_ING,         // 普攻过程中
        ATTACK_DID,         // 普攻完成
        EXTAND,             // 效果扩展到目标
        EXTAND_SELF,        // 效果扩展到自身
    }
}
