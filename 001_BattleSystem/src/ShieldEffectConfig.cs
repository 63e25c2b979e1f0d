/*
 * Holds the settings for a shield effect and maps itself to ShieldEffect. It has a fixed amount,
 * extra property and factor arrays, a shield count, skills for when the shield breaks, and a break
 * effect string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("护盾")]
    public class ShieldEffectConfig : BattleEffectConfig
    {
        public readonly double FixedShield;
        public readonly ERoleProperty[] ExtraProp;
        public readonly double[] ExtraPropFactor;
        public readonly int ShieldCount;
        /// <summary>
        /// Starts as an empty list, not null.
        /// </summary>
        public readonly List<BattleSkillConfig> breakSkills = new List<BattleSkillConfig>();
        [ConfigAsset] public readonly string ShieldBreakEffect;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(ShieldEffect);
        }
    }
}
