/*
 * Config row giving asset paths for the fight effect and the stone effect on the map.
 */
using HonorCore.Config;

namespace GameLib
{
    public class MapFightEffectConfig : Config
    {
        public readonly string fightPath; // 战斗打斗特效路径
        public readonly string stoneEffectPath; // 石头特效地址(放生门
    }
}
