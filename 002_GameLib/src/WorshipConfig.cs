using System;
namespace GameLib
{
    /// <summary>
    /// baseMount is a list of [resource type, amount] pairs.
    /// </summary>
    public class WorshipConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 描述
        /// </summary>
        [HonorCore.Config.LangAsset]
        public readonly String desc;
        /// <summary>
        /// 膜拜花费
        /// </summary>
        public readonly long cost;
        /// <summary>
        /// 基础增加量 [[资源类型,资源数量]]
        /// </summary>
        public readonly int[][] baseMount;
    }
}
