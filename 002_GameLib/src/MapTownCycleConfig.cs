/*
 * Config row with two int values, addtionOnce and addtionMax, stored without further logic.
 */
using GameLib;
using HonorCore.Config;

namespace GameLib
{
    // 飘字修改据点活力倍数
    public class MapTownCycleConfig : Config
    {
        public readonly int addtionOnce;
        public readonly int addtionMax;
    }
}
