///<summary>
///Time: 2019-12-21-16:30:36  Generate by ToolAutoVerify.AutoClassPart
///</summary>
using System;

namespace BattleSystem
{
    /// <summary>
    /// 条件筛选技能释放的配置
    /// </summary>
    [Serializable]
    public class ConditionFilterSkillConfig : EffectSkillConfig
    {
        /// <summary>
        /// Each call returns a fresh ConditionFilterSkill populated by SetData.
        /// </summary>
        public override BattleSkill GetObject()
        {
            var battleSkill = new ConditionFilterSkill();
            this.SetData(battleSkill);
            return battleSkill;
        }


        public readonly ESortStyleType SortStyle;
        public readonly ESortOrderType SortOrder;
        public readonly ERoleProperty Property;
        public readonly bool isPhalanxBullet;

        public override void SetData(BattleSkill battleSkill)
        {
            // Base data is copied first, and then the filter-specific fields are copied.
            base.SetData(battleSkill);
            // The cast requires the ConditionFilterSkill made by GetObject; any other skill type
            // throws InvalidCastException.
            var conditionFilterSkill = (ConditionFilterSkill) battleSkill;
            // Sort order, sort style and the phalanx-bullet flag are copied unchanged to the
            // skill's own fields.
            conditionFilterSkill.sortOrder = this.SortOrder;
            conditionFilterSkill.sortStyle = this.SortStyle;
            conditionFilterSkill.isPhalanxBullet = this.isPhalanxBullet;
        }
    }
}
