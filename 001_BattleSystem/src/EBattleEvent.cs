namespace BattleSystem
{
    /// <summary>
    /// 战斗事件, sent on the battle scene.
    /// </summary>
    public enum EBattleEvent
    {
        AddRole,            // 角色加入战场 (battle, role, battleIndex)
        BattleStart,        // 战斗开始 (battle)
        BattleRoundStart,   // 回合开始 (battleIndex)
        BattleFight,        // 交战 (battleIndex, isNoChief)
        BattleRoundEnd,     // 回合结束 (battleIndex)
        BattleOver,         // 战斗逻辑结束 (battle): the battle itself has ended
        BattleEnd,          // 战斗结束: the battle page has shown the end (after its close-up)
        BattleReady,        // 准备释放战法
        BattleModeChange,   // 自动/手动切换 (isAuto)
        StrategySkillCast,  // 释放计谋 (index, camp, point)
        Pass,               // 跳过战斗
        SetTheSiegeEffectCreateCount,   // 攻城特效数量
        SetTheSiegeEffectCreateTime,    // 攻城特效时间
    }
}
