/*
 * Holds the settings for an attack-immunity effect and maps itself to AttackInmunityEffect. The
 * settings are the attack types it covers, a probability, whether it applies to the caster, and a
 * duration.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("攻击免疫")]
    public class AttackInmunityEffectConfig : BattleEffectConfig
    {
        public readonly List<EAttackType> AttackType;
        /// <summary>
        /// Defaults to 1. Nothing in this class assigns it, so any other value has to be set from
        /// outside the class.
        /// </summary>
        public readonly double Probility = 1;
        public readonly bool IsForSelf;
        public readonly double InmunityTime;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(AttackInmunityEffect);
        }
    }
}
