/*
 * Config row holding a single integer array named sorce for score values.
 */
using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// 武将积分
    /// </summary>
    public class HeroSkillSorceConfig : Config
    {
        public readonly int[] sorce;
    }
}
