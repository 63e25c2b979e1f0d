/*
 * Holds the settings for an immunity effect and maps itself to InmunityEffect. It has arrays of
 * the role statuses and effect types it covers.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("免疫")]
    public class InmunityEffectConfig : BattleEffectConfig
    {
        public readonly ERoleStatus[] InmunityStatus;
        public readonly EEffectType[] InmunityTypes;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(InmunityEffect);
        }
    }
}
