/*
 * Holds the settings for a damage effect and maps itself to DamageEffect. It gives a fixed amount
 * plus property and factor arrays for the skill, target, rate and reduction terms. After those
 * come a defence-ignore value, a knockback flag, the attack type, the crit settings and a dodge
 * status.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("伤害","damage")]
    public class DamageEffectConfig : BattleEffectConfig
    {
        public readonly double FixedDamage;
        public readonly ERoleProperty[] SkillProperties;
        public readonly double[] SkillFactors;
        public readonly ERoleProperty[] TargetProperties;
        public readonly double[] TargetFactors;
        public readonly ERoleProperty[] SkillRateProperties;
        public readonly double[] SkillRateFactors;
        public readonly ERoleProperty[] SkillReductionProperties;
        public readonly double[] SkillReductionFactors;
        public readonly double IgnoreDefValue;
        public readonly bool IsRepelled;
        /// <summary>
        /// Defaults to EAttackType.Attack. The other fields keep the default value of their type.
        /// </summary>
        public readonly EAttackType AttackType = EAttackType.Attack;
        public readonly ECritStatus CritStatus;
        public readonly double CritRate;
        public readonly int DodgeStatus;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(DamageEffect);
        }
    }
}
