/*
 * Holds the settings for a dispel effect and maps itself to DispelEffect. It has an array of role
 * statuses and an array of effect types to clear.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("清除(DispelStatus&Type)")]
    public class DispelEffectConfig : BattleEffectConfig
    {
        public readonly ERoleStatus[] DispelEffectStatus;
        public readonly EEffectType[] DispelEffectTypes;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(DispelEffect);
        }
    }
}
