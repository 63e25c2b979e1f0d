/*
 * Holds the settings for a knockback effect and maps itself to RepelEffect. It has separate
 * distances and speeds for chief and troop, a caster-point flag, and a direction.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("击退")]
    public class RepelEffectConfig : BattleEffectConfig
    {
        public readonly double chiefDis;
        public readonly double troopDis ;
        public readonly double chiefSpeed;
        public readonly double troopSpeed ;
        public readonly bool isCasterPoint;
        /// <summary>
        /// The direction is held as a plain double array, and nothing here checks its length.
        /// </summary>
        public readonly double[] repelDir;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(RepelEffect);
        }
    }
}
