using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// 神殿配置
    /// </summary>
    public class HeroPalaceConfig : Config
    {
        /// <summary>
        /// 模型路径
        /// </summary>
        public readonly string ModelPath;
        /// <summary>
        /// 类型
        /// </summary>
        [LangAsset]
        public readonly string type;
        /// <summary>
        /// 基础神位
        /// </summary>
        public readonly int postionNum;
        /// <summary>
        /// 升级条件
        /// </summary>
        public readonly int[][] openlevelCondition;
        /// <summary>
        /// 开启消耗
        /// </summary>
        public readonly int[][] openDiamondCondition;
        /// <summary>
        /// VIP levels used as the open condition, beside level and diamond conditions.
        /// </summary>
        public readonly int[] VIPOpenCondition;
        /// <summary>
        /// 可加成武将属性
        /// </summary>
        public readonly string[] attributeType;
        /// <summary>
        /// 神殿加成武将种族
        /// </summary>
        public readonly int heroRace;
        /// <summary>
        /// 神殿加成武将兵种
        /// </summary>
        public readonly int[] commanderType;
        /// <summary>
        /// 升级消耗
        /// </summary>
        public readonly long[] upgradeCostIDs;
        /// <summary>
        /// 积分加成
        /// </summary>
        public readonly int[][] sorce;
        /// <summary>
        /// 属性兑换列表 
        /// </summary>
        public readonly long[] attribute;

        /// <summary>
        /// 图标名称
        /// </summary>
        public readonly string palaceIconName;
    }
}
