/*
 * Holds the settings for a delayed effect and maps itself to DelayEffect. It has a delay time and
 * a list of nested effect configs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("延时效果")]
    public class DelayEffectConfig : BattleEffectConfig
    {
        public readonly double Delaytime;
        public readonly List<BattleEffectConfig> DelayEffects;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(DelayEffect);
        }
    }
}
