using System;

namespace BattleSystem
{
    /// <summary>
    /// 效果类型, one bit each; Cantaloupe and Strengthen count toward a role's StrengthenCount.
    /// </summary>
    [Flags]
    public enum EEffectType : uint
    {
        Cantaloupe = 1 << 0,    // 强化(战法)
        Gain1 = 1 << 5,         // 增益
        Gain2 = 1 << 6,         // 增益
        Strengthen = 1 << 7,    // 强化
    }
}
