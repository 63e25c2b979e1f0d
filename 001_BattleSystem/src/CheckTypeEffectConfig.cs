/*
 * Holds the settings for an effect-type check and maps itself to CheckTypeEffect. It lists the
 * effect types to look for, combine and self flags, and two nested effect lists named for the two
 * outcomes.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable, NamedSubConfig("判断类型", "SwitchType")]
    public class CheckTypeEffectConfig : BattleEffectConfig
    {
        public readonly EEffectType[] WorkingTypes;
        public readonly bool IsCombine;
        public readonly bool IsForSelf;
        public readonly BattleEffectConfig[] WorkingEffects;
        public readonly BattleEffectConfig[] LoseEffects;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(CheckTypeEffect);
        }
    }
}
