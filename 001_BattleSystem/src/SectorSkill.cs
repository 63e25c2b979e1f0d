/*
 * Keeps only roles inside a cone in front of the caster that also lie within an optional range and
 * a band of y values relative to the caster.
 */
using BattleSystem;
using HonorCore.Mathlib;
using HonorCore.Ref;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BattleSystem
{
    public class SectorSkill : EffectSkill
    {
        protected double angleRadian;
        /// <summary>
        /// Angle is in degrees and is the full width of the cone; setting 90 stores pi/2 radians.
        /// </summary>
        public double Angle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (angleRadian / Math.PI * 180); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { angleRadian = value / 180 * Math.PI; }
        }

        /// <summary>
        /// 横向限制， 目标y坐标相对施放者y坐标的范围
        /// x 为下限（含），y 为上限（不含）
        /// </summary>
        public Vector2d horizontalLimit;

        public double AttackRangeSquared;


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void TargetFilter(BattleRole caster, List<BattleRole> targets)
        {
            targets.RemoveAll(target =>
             {
                 var dis = caster.position.DistanceSquared(target.position);
                 Vector2d dir = target.position - caster.position;
                 Vector2d casterForward = caster.Direction;
                 var cosRadianForwardDirToTarget = casterForward.Dot(dir.Normalized); ;
                 // Half the angle is compared by cosine. Angle 90 keeps targets whose cosine is
                 // above cos 45°, about 0.707. Angle 360 gives cos 180° = -1, so only a target
                 // exactly behind fails.
                 var cosRadianHalfAngle = Math.Cos(angleRadian / 2);
                 // AttackRangeSquared 0 turns off the range check. With horizontalLimit left at
                 // (0,0), the band is empty and no target passes.
                 return !(cosRadianForwardDirToTarget > cosRadianHalfAngle //夹角符合
                         && (AttackRangeSquared == 0 || dis < AttackRangeSquared)//符合距离条件
                         && target.position.y >= caster.position.y + horizontalLimit.x//横向条件符合
                         && target.position.y < caster.position.y + horizontalLimit.y);
             }
            );
        }
    }
}
