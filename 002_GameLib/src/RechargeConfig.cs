using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// Config row for a recharge offer. Rate and amount are kept as strings, two flags mark
    /// first-purchase doubling and visibility, and type, gift count and groomType are plain ints.
    /// </summary>
    public class RechargeConfig : Config
    {
        public readonly string name;
        public readonly string rate;
        public readonly string amount;
        public readonly string desc1;
        public readonly string desc2;
        public readonly bool firstDouble;
        public readonly bool visible;
        public readonly int type;

        public readonly int giftCount;

        public readonly int groomType;
    }
}
