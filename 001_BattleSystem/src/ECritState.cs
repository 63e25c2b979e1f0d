using System;

namespace BattleSystem
{
    /// <summary>
    /// 伤害结果标记: the bits that BattleUtils' crit and dodge corrections set in a damage's brief
    /// mask (bit 1 is the dodge).
    /// </summary>
    [Flags]
    public enum ECritState : uint
    {
        Crit = 2, // 暴击 (BattleUtils.CritMask)
    }
}
