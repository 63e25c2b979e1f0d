using System;

namespace BattleSystem
{
    /// <summary>
    /// 角色状态, one bit each: an effect's EffectStatus is OR-ed into the role's status mask.
    /// EBehaviorDisableMask uses higher bits of the same mask.
    /// </summary>
    [Flags]
    public enum ERoleStatus : uint
    {
        None = 0,
        Death = 1 << 0,         // 死亡
        NoAddRage = 1 << 1,     // 不回复指挥力
        Stun = 1 << 5,          // 眩晕
        Freeze = 1 << 6,        // 冰冻
        Fear = 1 << 8,          // 恐惧
        Silence = 1 << 13,      // 沉默: no skill (battle behavior other than the plain attack) can start
        Confuse = 1 << 20,      // 混乱: attacks its own side
    }
}
