using HonorCore.Config;
namespace GameLib
{
    /// <summary>
    /// Schedule of the first week activity; its times are hours of a day.
    /// </summary>
    public class FirstWeekActivityConfig:Config
    {
        public readonly int[] ShowPanelTypes;

        /// <summary>
        /// 开始时间 某天的几点 24小时制
        /// </summary>
        public readonly int startTime;
        /// <summary>
        /// 结束时间 某天的几点 24小时制
        /// </summary>
        public readonly int endTime;

        /// <summary>
        /// 领取时间 某天的几点
        /// </summary>
        public readonly int getAwardEndTime;
        /// <summary>
        /// 标题
        /// </summary>
        public readonly string title;
        /// <summary>
        /// 固定钻石的道具Id
        /// </summary>
        public readonly long goodsId;
    }
}
