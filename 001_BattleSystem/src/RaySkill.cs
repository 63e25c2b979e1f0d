/*
 * Keeps only roles inside a straight strip of the given width ahead of the caster, optionally
 * capped in length by distance.
 */
using HonorCore.Mathlib;
using HonorCore.Ref;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace BattleSystem
{
    public class RaySkill:EffectSkill
    {
        public double distance;
        public double width = 1;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void TargetFilter(BattleRole caster, List<BattleRole> targets)
        {
            targets.RemoveAll(
                target =>
                {
                    var dis = caster.position.Distance(target.position);
                    Vector2d dir = target.position - caster.position;
                    dir /= dis;
                    Vector2d casterForward = caster.Direction;
                    // Dot is read as the cosine, which holds when Direction has unit length;
                    // clamping to 1 keeps the argument of Sqrt from going negative through
                    // rounding.
                    var cosRadianForwardDirToTarget = Math.Min(casterForward.Dot(dir), 1.0);
                    if (!(cosRadianForwardDirToTarget > 0.0)) return true;
                    double sinRadianForwardDirToTarget = Math.Sqrt(1 - cosRadianForwardDirToTarget * cosRadianForwardDirToTarget);
                    // Lateral offset check: with width 1, a target 5 away at cosine 0.99 has a
                    // sine of about 0.141 and an offset of about 0.705, which is not under 0.5, so
                    // it is removed.
                    if (!(dis * sinRadianForwardDirToTarget < width / 2.0)) return true;
                    if (distance == 0.0) return false;
                    return dis * cosRadianForwardDirToTarget > distance;
                }
                );
        }
    }
}
