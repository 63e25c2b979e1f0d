/*
 * Config row pairing a cash amount with its award rows.
 */
using HonorCore.Config;

namespace GameLib
{
    public class RechargeAwardConfig : Config
    {
        public readonly int cash;
        public readonly string[][] award;
    }
}
