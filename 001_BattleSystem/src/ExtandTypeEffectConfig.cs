/*
 * Holds the settings for extending effect types and maps itself to ExtandTypeEffect. It has the
 * target types, a self flag, an extension time and an array of long ids.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable, NamedSubConfig("延长(类型)")]
    public class ExtandTypeEffectConfig : BattleEffectConfig
    {
        public readonly EEffectType[] TargetTypes;
        public readonly bool IsForSelf;
        public readonly double OverTime;
        public readonly long[] ids;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(ExtandTypeEffect);
        }
    }
}
