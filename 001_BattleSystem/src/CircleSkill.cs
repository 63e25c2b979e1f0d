/*
 * Applies effects to roles within a circle around the caster and fires bullets locked on the first
 * of them. OnEvent replaces the inherited pipeline. Unless isJustBullet is set, it gathers and
 * filters roles into _cache, then applies effects to up to maxHitCount of them. It then launches
 * every bullet, whether or not any role was found, and empties _cache.
 */
using HonorCore.Ref;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BattleSystem
{
    public class CircleSkill : EffectSkill
    {
        public double AttackRangeSquared;

        public bool isJustBullet;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void TargetFilter(BattleRole caster, List<BattleRole> targets)
        {
            if (!isJustBullet)
            {
                // The check is strict: a role exactly at the range is kept, and with
                // AttackRangeSquared 0 only roles standing on the caster's position remain.
                targets.RemoveAll(role => caster.position.DistanceSquared(role.position) > AttackRangeSquared);
            }
            else
            {
                targets.Clear();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnEvent(BattleRole caster, Dictionary<string, object> processData)
        {
            if (!isJustBullet)
            {
                caster.GetInteractiveRolesAndStatusCheck(relationType, _cache, RelationRaceType, RelationSoldierType);
                BattleUtils.BattleTargetFilter(caster, _cache, targetPosLimit);
                TargetFilter(caster, _cache);
            }
            else
            {
                _cache.Clear();
            }

            uint maxHitCount = 0;
            BattleRole firstRole=null;
            foreach (BattleRole r in _cache)
            {
                // firstRole is taken before the limit check, so it is the first role in _cache, or
                // null when _cache is empty.
                firstRole=firstRole??r;
                // The local counter shadows the field: with a limit of 2 and 5 roles, the third
                // pass sees 2 >= 2 and stops.
                if (this.maxHitCount != 0 && maxHitCount >= this.maxHitCount)
                {
                    break;
                }
                maxHitCount++;
                if (effectProbability == 1 || caster.battle.Random.randomDouble() < effectProbability)
                {
                    foreach (var effectData in skillEffects)
                    {
                        var effect = Effect.CreateEffect<Effect>(effectData, behavior);
                        effect.Init(caster, processData);
                        r.AddEffects(effect);
                    }
                }

            }

            foreach (ReflectionData<Bullet> bullet in bullets)
            {
                // When no role was found, aloneRole is null and a target-locking bullet is given a
                // null target.
                BattleRole aloneRole=firstRole;
                var newBullet = Bullet.CreateBullet<Bullet>(bullet,behavior);
                if (newBullet is ITargetLock)
                {
                    (newBullet as ITargetLock).LockedTarget = aloneRole;
                }
                newBullet.Init(caster, processData);
                if(aloneRole!=null)newBullet.LookAt(aloneRole.position);
                newBullet.Direction = caster.Direction;
                newBullet.moveDir = newBullet.Direction;
                caster.Scene.AddObject(newBullet);
            }

            _cache.Clear();
        }

    }
}
