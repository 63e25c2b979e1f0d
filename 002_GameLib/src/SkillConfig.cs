namespace GameLib
{
    /// <summary>
    /// ParameterArray and attArray are kept as raw strings. Callers parse them.
    /// </summary>
    public class SkillConfig : HonorCore.Config.Config
    {
        [HonorCore.Config.LangAsset]
        public readonly string name;
        [HonorCore.Config.LangAsset]
        public readonly string desc;
        /// <summary>
        /// ICON
        /// </summary>
        public readonly string icon;
        /// <summary>
        /// 每个技能等级数值，数值元素分布{等级基础值，等级增加值,施放技能时机数值1，施放技能时机数值2,...}
        /// </summary>
        public readonly string[][] ParameterArray;
        /// <summary>
        /// 每级学习技能所需铜钱值,索引为技能等级-1
        /// </summary>
        public readonly int[] upLevelCost;
        /// <summary>
        /// 技能类型
        /// </summary>
        public readonly int skillType;
        /// <summary>
        /// 学习条件，等级需求
        /// </summary> //英雄等级|将领等级|前置技能id|前置技能等级
        public readonly int openCondition;
        /// <summary>
        /// 增加属性值 攻击 1 防御 2 生命 3 暴击 4 韧性 5 闪避 6 命中
        /// </summary>
        public readonly string[] attribute;
        /// <summary>
        /// 技能参数
        /// </summary>
        public readonly string[][] attArray;//[["","","".""],["","",""]] 职业1，职业2
        
    }
}
