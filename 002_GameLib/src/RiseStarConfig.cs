using System;
namespace GameLib
{
    /// <summary>
    /// 升星宠附加属性
    /// </summary>
    public class RiseStarConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// Only CostPropArray is a single int here, while RiseStageCellConfig uses long[][] for the
        /// same name. Do not copy parsing code between the two.
        /// </summary>
        public readonly string name;
        /// <summary>
        /// 几星 1,2,3,4,5,6,7,8
        /// </summary>
        public readonly int star;
        /// <summary>
        /// 品质 1白 2 绿 3 蓝 4 紫 5 金 6 橙
        /// </summary>
        public readonly int quality;
        /// <summary>
        /// 属性类型  例如[攻击,防御,生命,暴击]
        /// </summary>
        public readonly string[] showAttribute;
        /// <summary>
        /// 属性类型  攻击 1 防御 2 生命 3 暴击 4 韧性 5 闪避 6 命中
        /// </summary>
        public readonly String[][] Attribute;
        /// <summary>
        /// 需要铜钱
        /// </summary>
        public readonly int Money;
        /// <summary>
        /// 玩家等级
        /// </summary>
        public readonly int PlayerLevel;
        /// <summary>
        /// 宠装等级
        /// </summary>
        public readonly int HeroLevel;
        /// <summary>
        /// 可添加技能等级等于宠装等级的多少，例如为1时  宠装一级可添加到技能1  2级可添加技能2
        /// </summary>
        public readonly int addSkilLMaxLv;

        /// <summary>
        /// 消耗铜钱材料id 例如:升级100%,失败100%的ID,升级50%,失败50%的ID
        /// </summary>
        public readonly int CostPropArray;

        //评分
        public readonly int sorce;
    }
}
