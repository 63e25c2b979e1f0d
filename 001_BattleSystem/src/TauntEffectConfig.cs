/*
 * Has no fields of its own and only maps itself to TauntEffect, so any settings come from
 * BattleEffectConfig.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("嘲讽")]
    public class TauntEffectConfig : BattleEffectConfig
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(TauntEffect);
        }
    }
}
