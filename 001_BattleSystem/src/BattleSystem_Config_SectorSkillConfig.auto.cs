///<summary>
///Time: 2019-06-04-12:08:28  Generate by ToolAutoVerify.AutoClassPart
///</summary>
using System;

namespace BattleSystem
{
    /// <summary>
    /// 扇形范围技能释放的配置
    /// </summary>
    [Serializable]
    public class SectorSkillConfig : EffectSkillConfig
    {
        /// <summary>
        /// Each call returns a fresh SectorSkill populated by SetData.
        /// </summary>
        public override BattleSkill GetObject()
        {
            var battleSkill = new SectorSkill();
            this.SetData(battleSkill);
            return battleSkill;
        }

        public readonly double AttackRange;
        public readonly double Angle;

        public override void SetData(BattleSkill battleSkill)
        {
            base.SetData(battleSkill);
            var sectorSkill = (SectorSkill) battleSkill;
            // The range is squared before it is stored, so 10 becomes 100. Angle is copied as
            // given.
            sectorSkill.AttackRangeSquared = AttackRange * AttackRange;
            sectorSkill.Angle = Angle;
        }
    }
}
