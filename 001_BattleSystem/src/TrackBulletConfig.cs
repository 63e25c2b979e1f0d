/*
 * Extends BulletConfig and maps itself to TrackBullet. It adds a tracking flag, a parabola switch
 * with an angle, an offset array, and a flag for treating a timeout as a finished flight.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem 
{
    [Serializable, NamedSubConfig("炮弹", "CrossBulletConfig")]
    public class TrackBulletConfig : BulletConfig 
    {
        public readonly bool IsTrack;
        public readonly bool ParabolicEnable;
        public readonly double Angle;
        public readonly double[] Offset;
        /// <summary>
        /// 是否超时视为飞行完成
        /// </summary>
        public readonly bool IsFlyByTimeout;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType() 
        {
            return typeof(TrackBullet);
        }
    }
}
