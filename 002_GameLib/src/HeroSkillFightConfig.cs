/*
 * Config row holding a single integer array named sorce for fight values.
 */
using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// 武将战斗力
    /// </summary>
    public class HeroSkillFightConfig : Config
    {
        public readonly int[] sorce;
    }
}
