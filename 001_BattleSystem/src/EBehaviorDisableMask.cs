using System;

namespace BattleSystem
{
    /// <summary>
    /// 死亡/复活过程的状态位, kept in the same status mask as ERoleStatus.
    /// </summary>
    [Flags]
    public enum EBehaviorDisableMask : uint
    {
        InDeath = 1u << 24,             // 免死: hp stays at 1
        BeginDeath = 1u << 25,          // 开始死亡
        WaitingRevive = 1u << 26,       // 等待复活
        BeginRevive = 1u << 27,         // 开始复活
        CanDerivativeDeath = 1u << 28,  // 可衍生死亡
    }
}
