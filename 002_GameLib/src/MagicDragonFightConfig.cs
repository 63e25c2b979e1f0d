/*
 * Config row holding four integer fight values: star, level, big skill and small skill.
 */
using HonorCore.Config;

namespace GameLib
{
    public class MagicDragonFightConfig : Config
    {
        public readonly int starFight;
        public readonly int levelFight;
        public readonly int bigSkillFight;
        public readonly int smallSkillFight;
    }
}
