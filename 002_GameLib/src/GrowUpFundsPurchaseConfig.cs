/*
 * Config row pairing an integer price with a VIP level.
 */
using HonorCore.Config;

namespace GameLib
{
    public class GrowUpFundsPurchaseConfig : Config
    {
        public readonly int price;
        public readonly int vipLv;
    }
}
