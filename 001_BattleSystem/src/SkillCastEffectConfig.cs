/*
 * Holds the settings for a skill cast effect and maps itself to SkillCastEffect. It has a
 * cover-position flag and an array of skill configs.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("技能发动","SkillCast")]
    public class SkillCastEffectConfig : BattleEffectConfig
    {
        public readonly bool IsCoverPos;
        public readonly BattleSkillConfig[] CasterSkills;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(SkillCastEffect);
        }
    }
}
