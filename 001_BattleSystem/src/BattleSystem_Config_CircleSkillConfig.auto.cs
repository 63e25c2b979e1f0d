///<summary>
///Time: 2020-01-10-13:52:31  Generate by ToolAutoVerify.AutoClassPart
///</summary>
using System;

namespace BattleSystem
{
    /// <summary>
    /// 圆形范围的效果
    /// </summary>
    [Serializable]
    public class CircleSkillConfig : EffectSkillConfig
    {
        /// <summary>
        /// Builds a new CircleSkill on every call and fills it through SetData, so callers never
        /// share an instance.
        /// </summary>
        public override BattleSkill GetObject()
        {
            var battleSkill = new CircleSkill();
            this.SetData(battleSkill);
            return battleSkill;
        }


        public readonly double AttackRange = 50;

        public override void SetData(BattleSkill battleSkill)
        {
            base.SetData(battleSkill);
            var circleSkill = (CircleSkill) battleSkill;
            // The skill receives the squared range rather than the range itself: 2500 for the
            // default 50.
            circleSkill.AttackRangeSquared = AttackRange * AttackRange;

            // The skill is flagged as bullets-only when bullets exist and Effects is null or
            // empty. The flag is never cleared here.
            if (Bullets != null && Bullets.Count > 0 && (Effects == null || Effects.Count <= 0))
            {
                circleSkill.isJustBullet = true;
            }
        }
    }
}
