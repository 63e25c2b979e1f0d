/*
 * Holds the settings for a conditional switch and maps itself to ConditionSwitchEffect. It has
 * comparer conditions, a combine flag, and nested effect lists for both outcomes.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("条件切换","SwitchBeCondition")]
    public class ConditionSwitchEffectConfig : BattleEffectConfig
    {
        public readonly BattleComparerConfig[] Conditions;
        public readonly bool IsCombine;
        public readonly BattleEffectConfig[] WorkingEffects;
        public readonly BattleEffectConfig[] LoseEffects;
        /// <summary>
        /// Count and ActiveCount have no initializer, so both stay 0 unless a value is set from
        /// outside the class.
        /// </summary>
        public readonly int Count;
        public readonly int ActiveCount;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(ConditionSwitchEffect);
        }
    }
}
