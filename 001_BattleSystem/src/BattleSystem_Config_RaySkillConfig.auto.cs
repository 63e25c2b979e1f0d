///<summary>
///Time: 2019-06-04-12:03:11  Generate by ToolAutoVerify.AutoClassPart
///</summary>
using System;

namespace BattleSystem
{
    /// <summary>
    /// 直线范围技能释放的配置
    /// </summary>
    [Serializable]
    public class RaySkillConfig : EffectSkillConfig
    {
        /// <summary>
        /// Each call returns a fresh RaySkill populated by SetData.
        /// </summary>
        public override BattleSkill GetObject()
        {
            var battleSkill = new RaySkill();
            this.SetData(battleSkill);
            return battleSkill;
        }


        public readonly double Distance;
        /// <summary>
        /// Width defaults to 1, while Distance defaults to 0 unless the config sets it.
        /// </summary>
        public readonly double Width = 1;

        public override void SetData(BattleSkill battleSkill)
        {
            base.SetData(battleSkill);
            var raySkill = (RaySkill) battleSkill;
            // Unlike the circle and sector configs, distance and width are passed through
            // unsquared.
            raySkill.distance = this.Distance;
            raySkill.width = this.Width;
        }
    }
}
