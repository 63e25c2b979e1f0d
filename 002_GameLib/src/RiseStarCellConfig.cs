using System;
namespace GameLib
{
    /// <summary>
    /// 升星宠外框附加格子配置
    /// </summary>
    public class RiseStarCellConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// name and desc are not marked LangAsset here, unlike RiseStageCellConfig, so they are not
        /// localized.
        /// </summary>
        public readonly String name;

        public readonly String desc;

        /// <summary>
        /// 图标资源
        /// </summary>
        public readonly String icon;

        /// <summary>
        /// 属性类型  攻击 1 防御 2 生命 3 暴击 4 韧性 5 闪避 6 命中
        /// </summary>
        public readonly String[][] Attribute;

        /// <summary>
        /// 需要铜钱
        /// </summary>
        public readonly int Money;

        /// <summary>
        /// 消耗材料id
        /// </summary>
        public readonly int CostPropArray;
    }
}
