/*
 * Holds the settings for a percentage damage effect and maps itself to PencentDamageEffect. It
 * wraps one nested effect config as BaseDamage.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("百分比伤害")]
    public class PencentDamageEffectConfig : BattleEffectConfig
    {
        public readonly BattleEffectConfig BaseDamage;
        /// <summary>
        /// Defaults to 1 when no other value is supplied.
        /// </summary>
        public readonly double Pencent = 1;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(PencentDamageEffect);
        }
    }
}
