/*
 * Holds the settings for a status-based damage effect and maps itself to CheckStatusDamageEffect.
 * It lists the statuses to check, a combine flag, a self flag, a damage factor and race types.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("状态伤害","StatusDamage")]
    public class CheckStatusDamageEffectConfig : BattleEffectConfig
    {
        public readonly ERoleStatus[] CheckStatus;
        public readonly bool IsCombine;
        public readonly bool IsForSelf;
        public readonly double DamageFactor;
        /// <summary>
        /// Defaults to a one-element array holding ERaceType.None, not to null or an empty array.
        /// </summary>
        public readonly ERaceType[] raceType = new ERaceType[] { ERaceType.None };

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(CheckStatusDamageEffect);
        }
    }
}
