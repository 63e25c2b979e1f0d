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
        BattleEnd,          // 战斗结束 (battle)
        BattleReady,        // 准备释放战法
        BattleModeChange,   // 自动/手动切换 (isAuto)
        StrategySkillCast,  // 释放计谋 (index, camp, point)
        Pass,               // 跳过战斗
        SetTheSiegeEffectCreateCount,   // 攻城特效数量
        SetTheSiegeEffectCreateTime,    // 攻城特效时间
    }
}
