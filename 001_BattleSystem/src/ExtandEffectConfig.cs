/*
 * Holds the settings for extending statuses and maps itself to ExtandEffect. It has the target
 * statuses and two doubles, OverTime and overPer.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("延长(状态)")]
    public class ExtandEffectConfig : BattleEffectConfig
    {
        public readonly ERoleStatus[] TargetStatus;
        public readonly double OverTime;
        public readonly double overPer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(ExtandEffect);
        }
    }
}
