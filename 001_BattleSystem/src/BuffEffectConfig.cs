/*
 * Holds the settings for a buff effect and maps itself to BuffEffect. It has arrays of properties,
 * values and multiply flags for the target, separate property and value arrays for the caster, and
 * options for stacking and maximum layers.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("Buff","buff")]
    public class BuffEffectConfig : BattleEffectConfig
    {
        public readonly ERoleProperty[] Properties;
        public readonly double[] PropertyValues;
        public readonly bool[] IsMults;
        public readonly ERoleProperty[] CasterProperties;
        public readonly double[] CasterPropertyValues;
        public readonly bool IsStackable;
        public readonly int MaxLayers;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(BuffEffect);
        }
    }
}
