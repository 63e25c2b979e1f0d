/*
 * Extends BulletConfig for a chaining bullet and maps itself to ChainBullet. It adds a jump
 * distance, a jump interval, and flags named for returning and following.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("连锁子弹","ChainBullet")]
    public class ChainBulletConfig : BulletConfig
    {
        /// <summary>
        /// Defaults to 8 when no other value is supplied.
        /// </summary>
        public readonly double JumpDistance = 8;
        public readonly double JumpInterval;
        public readonly bool IsBack;
        public readonly bool IsFollow;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(ChainBullet);
        }
    }
}
