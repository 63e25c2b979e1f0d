/*
 * Holds the settings for a conditional damage effect and maps itself to ConditionDamageEffect. It
 * has BattleComparerConfig conditions, a combine flag, a self flag and a damage factor.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [NamedSubConfig("条件伤害","ConditionDamage")]
    public class ConditionDamageEffectConfig : BattleEffectConfig
    {
        public readonly BattleComparerConfig[] Conditions;
        public readonly bool IsCombine;
        public readonly bool IsForSelf;
        public readonly double DamageFactor;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(ConditionDamageEffect);
        }
    }
}
