/*
 * Holds the settings for a thorns effect and maps itself to ThornsEffect. It has condition and
 * relation types, the attack types it reacts to, and a fixed thorn value. It also has an isProp
 * flag with property and factor arrays.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("反伤")]
    public class ThornsEffectConfig : BattleEffectConfig
    {
        public readonly EThornsConditionType ConditionType;
        public readonly EThornsRelationType RelationType;
        /// <summary>
        /// This list has no initializer, so it stays null unless set from outside the class.
        /// </summary>
        public readonly List<EAttackType> AttackTypes;
        public readonly double ThornValue;
        public readonly bool isProp;
        public readonly ERoleProperty[] ThornsProperties;
        public readonly double[] ThornsFactors;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(ThornsEffect);
        }
    }
}
