/*
 * Holds the settings for a heal effect and maps itself to HealEffect. It has a fixed amount, skill
 * property and factor arrays, a heal type, crit settings, and a status array with an extra value.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("治疗","heal")]
    public class HealEffectConfig : BattleEffectConfig
    {
        public readonly double FixedHeal;
        public readonly ERoleProperty[] SkillProperties;
        public readonly double[] SkillFactors;
        public readonly EAttackType HealType;
        public readonly ECritStatus CritStatus;
        public readonly double CritRate;
        /// <summary>
        /// status and addValue have no initializer, so they are null and 0 unless set from outside
        /// the class.
        /// </summary>
        public readonly ERoleStatus[] status;
        public readonly double addValue;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(HealEffect);
        }
    }
}
