/*
 * Holds the settings for a rage gain effect and maps itself to RageEffect. Its only setting is a
 * RageValue double.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable, NamedSubConfig("获得怒气","rage")]
    public class RageEffectConfig : BattleEffectConfig
    {
        public readonly double RageValue;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(RageEffect);
        }
    }
}
