/*
 * Hits a sorted group of roles near the caster or its target with effects, then fires bullets from
 * the centre of that group. OnEvent fills the shared _cache, filters it by range and position
 * mask, then sorts and trims it. It applies fresh effects to each hit role while growing a
 * bounding box around them, launches the bullets that do not lock a target from the box centre,
 * and empties _cache.
 */
using HonorCore.Mathlib;
using HonorCore.Ref;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BattleSystem
{
    public class BombSkill:BulletSkill
    {
        public bool IsTarGet;

        public uint maxHitCount;

        public ERoleRelationType relationType;

        public uint targetPosLimit;

        public ESortStyleType sortStyle;

        public ESortOrderType sortOrder;

        public ERoleProperty sortProperty;

        double _attackRangeSquared;

        /// <summary>
        /// Only the square is stored, so range checks need no square root; setting 5 stores 25 and
        /// reading gives back 5.
        /// </summary>
        public double AttackRange
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Math.Sqrt(_attackRangeSquared); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _attackRangeSquared = value * value; }
        }

        public readonly List<ReflectionData<Effect>> skillEffects = new List<ReflectionData<Effect>>();

        public double positionBias;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnEvent(BattleRole caster, Dictionary<string, object> processData)
        {
            caster.GetInteractiveRolesAndStatusCheck(relationType, _cache, null, null);

            // IsTarGet picks the centre of the range check: caster.Target when set, otherwise the
            // caster itself.
            BattleUtils.BattleTargetFilter(IsTarGet ? caster.Target : caster, _cache, _attackRangeSquared, targetPosLimit);
            BattleUtils.BattleTargetSort(caster, _cache, relationType, sortStyle, sortOrder, sortProperty, maxHitCount, 0u);

            if (_cache.Count != 0)
            {
                // maxHitCount 0 means no limit: with 5 roles left, a limit of 0 hits all 5 and a
                // limit of 3 hits the first 3.
                int hitCount = maxHitCount == 0 ? _cache.Count : Math.Min((int)maxHitCount, _cache.Count);
                AABB2d aabb2D = new AABB2d();
                aabb2D.Reset();
                for (int i = 0; i < hitCount; i++)
                {
                    BattleRole bRole = _cache[i];
                    for (int j = 0, c = skillEffects.Count; j < c; j++)
                    {
                        var skill = Effect.CreateEffect<Effect>(skillEffects[j],behavior);
                        skill.Init(caster, processData);
                        bRole.AddEffects(skill);
                    }
                    aabb2D.AddPoint(_cache[i].position);
                }

                for (int i = 0; i < bullets.Count; i++)
                {
                    ReflectionData<Bullet> bullet = bullets[i];
                    var newBullet = Bullet.CreateBullet<Bullet>(bullet,behavior);
                    // Bullets that implement ITargetLock are not fired by this skill; only bullets
                    // aimed at the box centre are launched.
                    if (newBullet is ITargetLock)
                    {
                        continue;
                    }
                    newBullet.Init(caster, processData);
                    newBullet.Direction = (aabb2D.Center - caster.position).Normalized;
                    newBullet.moveDir = newBullet.Direction;
                    // The bullet starts positionBias beyond the centre along the caster-to-centre
                    // line, so a negative value pulls it back toward the caster.
                    newBullet.position = aabb2D.Center + newBullet.Direction * positionBias;
                    caster.Scene.AddObject(newBullet);
                }
            }
            _cache.Clear();
        }



    }
}
