/*
 * Config row for a month card offer: store key, platform, price, name, award strings, a day count
 * and a description, with no logic of its own.
 */
using HonorCore.Config;

namespace GameLib
{
    public class MonthCardConfig : Config
    {
        public readonly string key;
        public readonly string platform;
        public readonly double price;
        public readonly string name;
        public readonly int awardRmb;
        public readonly string[] award;
        public readonly int day;
        public readonly string desc;
    }
}
