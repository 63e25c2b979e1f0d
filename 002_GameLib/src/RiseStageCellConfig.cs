using System;
namespace GameLib
{
    /// <summary>
    /// 进阶格子对应的属性表
    /// </summary>
    public class RiseStageCellConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// Text fields marked LangAsset go through localization. icon is a plain resource name.
        /// </summary>
        [HonorCore.Config.LangAsset]
        public readonly string name;
        [HonorCore.Config.LangAsset]
        public readonly string desc;

        /// <summary>
        /// 图标资源
        /// </summary>
        public readonly string icon;

        /// <summary>
        /// 属性类型  攻击 1 防御 2 生命 3
        /// </summary>
        public readonly string[][] Attribute;

        /// <summary>
        /// 需要铜钱
        /// </summary>
        public readonly int Money;
        /// <summary>
        /// 消耗材料id //[[物品id, 数量],[物品id, 数量]]
        /// </summary>
        public readonly long[][] CostPropArray;
        /// <summary>
        /// The field is spelled "sorce", and that name has to stay because it must match the table
        /// column.
        /// </summary>
        public readonly int sorce;
    }
}
