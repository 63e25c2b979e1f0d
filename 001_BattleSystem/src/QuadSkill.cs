/*
 * Keeps only targets inside an axis-aligned rectangle centred on the caster, with width along x
 * and length along y.
 */
using System;
using System.Collections.Generic;
using HonorCore.Mathlib;

namespace BattleSystem
{

/// <summary>
/// 矩形技能
/// </summary>
public class QuadSkill : EffectSkill
{
    //矩形长度
    public double length;
    //矩形宽度
    public double width;

    protected override void TargetFilter(BattleRole caster, List<BattleRole> targets)
    {
        targets.RemoveAll(target =>
        {
            // Half-extents are used and the bounds are inclusive; width 10 keeps targets up to 5
            // either side.
            if (System.Math.Abs(target.position.x - caster.position.x) <= width * 0.5 &&
                System.Math.Abs(target.position.y - caster.position.y) <= length * 0.5)
                return false;

            return true;
        });
    }
}
}
