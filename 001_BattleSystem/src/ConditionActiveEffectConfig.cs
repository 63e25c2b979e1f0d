/*
 * Holds the settings for a conditional effect and maps itself to ConditionActiveEffect. It has an
 * array of BattleComparerConfig conditions, a combine flag, and nested effect lists named for the
 * working and losing outcomes.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("条件生效","ActiveBeCondition")]
    public class ConditionActiveEffectConfig : BattleEffectConfig
    {
        public readonly BattleComparerConfig[] Conditions;
        public readonly bool IsCombine;
        public readonly BattleEffectConfig[] WorkingEffects;
        public readonly BattleEffectConfig[] LoseEffects;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(ConditionActiveEffect);
        }
    }
}
