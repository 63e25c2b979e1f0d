using System;

namespace BattleSystem
{
    /// <summary>
    /// Status bits that the client reports to the server for an effect.
    /// </summary>
    [Flags]
    public enum EC2SBattleEffect : uint
    {
        ShieldCalc = 1u << 14,  // 护盾: damage goes through the shield calculation (BattleUtils.ApplyShield)
    }
}
