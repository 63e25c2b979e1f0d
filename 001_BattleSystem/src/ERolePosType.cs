using System;

namespace BattleSystem
{
    /// <summary>
    /// 站位类型, one bit each: skills limit their targets with a mask of these (BattleUtils.BattleTargetFilter).
    /// </summary>
    [Flags]
    public enum ERolePosType : uint
    {
        None = 0,
        Defense = 1 << 0,   // 前排
        Back = 1 << 1,      // 后排
        Wall = 1 << 2,      // 城墙
        Near = 1 << 3,      // 近战
        Far = 1 << 4,       // 远程
    }
}
