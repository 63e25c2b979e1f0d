using System;

namespace BattleSystem
{
    /// <summary>
    /// 战法类型, one bit each (BattleBehavior.skillType keeps the raw value).
    /// </summary>
    [Flags]
    public enum ESkillType : uint
    {
        None = 0,
    }
}
