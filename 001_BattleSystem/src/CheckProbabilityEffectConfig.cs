/*
 * Holds the settings for a probability choice and maps itself to CheckProbabilityEffect. It has
 * two nested lists of effect configs, WorkingEffects and LoseEffects, one for each outcome.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("概率选择","ProbabiltySelect")]
    public class CheckProbabilityEffectConfig : BattleEffectConfig
    {
        public readonly BattleEffectConfig[] WorkingEffects;
        public readonly BattleEffectConfig[] LoseEffects;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(CheckProbabilityEffect);
        }
    }
}
