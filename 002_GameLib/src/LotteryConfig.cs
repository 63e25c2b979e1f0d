using HonorCore.Config;

namespace GameLib
{
    public class LotteryConfig : Config
    {
        /// <summary>
        /// Name is not marked LangAsset, so it is not run through translation.
        /// </summary>
        public readonly string name;
        /// <summary>
        /// 类型 （1:军备      2:高级征召     1：普通征召
        /// </summary>
        public readonly int type;
        /// <summary>
        /// 免费需要剩余次数
        /// </summary>
        public readonly int freeTime;
        /// <summary>
        /// 免费CD
        /// </summary>
        public readonly int cd;
        /// <summary>
        /// vip限制             0:无限制 
        /// </summary>
        public readonly int vipLimit;
        /// <summary>
        /// 消耗钻石道具ID
        /// </summary>
        public readonly long itemId;
        /// <summary>
        /// 单抽消耗
        /// </summary>
        public readonly int onceCost;
        /// <summary>
        /// 十连抽价格
        /// </summary>
        public readonly int tenCost;
        /// <summary>
        /// 10连抽原价
        /// </summary>
        public readonly int tenOriginal;
        /// <summary>
        /// 时间限制            0：无限制   1：只限于同一天   2,：不同天重新计算
        /// </summary>
        public readonly int timeLimit;
        /// <summary>
        /// 时间参数，必须是 “时 分 秒” ， 如 17 00 00  ，   17点          
        /// </summary>
        public readonly int[] timePara;
        /// <summary>
        /// VIP是否置灰           0：正均需要VIP限制     1：VIP限制只置灰按钮不记录次数（初级征召无VIP限制的情况置灰用）
        /// </summary>
        public readonly int vipLvCheck;
        /// <summary>
        /// Gift id attached to this draw.
        /// </summary>
        public readonly int giftId;
        /// <summary>
        /// 概率展示ID
        /// </summary>
        public readonly long[] previewID;
    }
}
