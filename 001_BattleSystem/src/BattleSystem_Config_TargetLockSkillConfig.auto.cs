///<summary>
///Time: 2019-01-20-14:08:23  Generate by ToolAutoVerify.AutoClassPart
///</summary>
using System;

namespace BattleSystem
{
    /// <summary>
    /// 目标锁定的技能释放的配置
    /// </summary>
    [Serializable]
    public class TargetLockSkillConfig : EffectSkillConfig
    {
        /// <summary>
        /// Each call builds a new TargetLockSkill with only the base settings.
        /// </summary>
        public override BattleSkill GetObject()
        {
            var battleSkill = new TargetLockSkill();
            this.SetData(battleSkill);
            return battleSkill;
        }
    }
}
