///<summary>
///Time: 2019-01-18-14:55:25  Generate by ToolAutoVerify.AutoClassPart
///</summary>
using System;

namespace BattleSystem
{
    /// <summary>
    /// 技能释放的配置
    /// </summary>
    [Serializable]
    public class AggroSkillConfig : EffectSkillConfig
    {
        /// <summary>
        /// Each call builds a new AggroSkill, so callers do not share instances.
        /// </summary>
        public override BattleSkill GetObject()
        {
            var battleSkill = new AggroSkill();
            this.SetData(battleSkill);
            return battleSkill;
        }
    }
}
