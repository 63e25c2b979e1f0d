/*
 * Picks targets by sorting and trimming the gathered roles, then applies effects and fires bullets
 * at each one, optionally one volley per phalanx. The inherited OnEvent gathers and
 * position-filters the roles. This TargetFilter sorts them with sortStyle and sortOrder under the
 * hit and phalanx limits. RunEvent then walks the result, rolling effectProbability for effects
 * but firing bullets whatever the roll gives.
 */
using HonorCore.Ref;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BattleSystem
{
    public class ConditionFilterSkill : EffectSkill
    {

        public ESortStyleType sortStyle;

        public ESortOrderType sortOrder;
        /// <summary>
        /// 以阵 为单位选择目标，如果选择中阵中的一个，直接选中整个阵,第一个的id决定了发射的Bullet 目标
        /// </summary>
        public bool isPhalanxBullet;

        /// <summary>
        /// Holds the chiefs whose phalanx already got bullets during the current RunEvent; it is
        /// cleared at the start so each event begins empty.
        /// </summary>
        HashSet<BattleRole> bulletOver = new HashSet<BattleRole>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void TargetFilter(BattleRole caster, List<BattleRole> targets)
        {
            BattleUtils.BattleTargetSort(caster, targets, relationType, sortStyle, sortOrder, ERoleProperty.None, maxHitCount, maxHitPhalanxCount);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RunEvent(BattleRole caster, Dictionary<string, object> processData)
        {
            uint maxHitCount=0;
            bulletOver.Clear();
            for (int i = 0; i < _cache.Count; i++)
            {
                BattleRole role = _cache[i];
                if (this.maxHitCount != 0 && maxHitCount >= this.maxHitCount)
                {
                    break;
                }
                maxHitCount++;
                if (effectProbability == 1 || caster.battle.Random.randomDouble() < effectProbability)
                {
                    foreach (var effectData in skillEffects)
                    {
                        var effect = Effect.CreateEffect<Effect>(effectData,behavior);
                        effect.Init(caster, processData);
                        role.AddEffects(effect);
                    }
                }

                if (isPhalanxBullet)
                {
                    // The phalanx key is the role itself when it is a chief, otherwise its
                    // chiefRole, and a role with neither gets no bullets. For A (a chief), A1
                    // (under A) and B1 (under B), A and B1 fire and A1 is skipped.
                    BattleRole r = role.Data.battleRoleType == EBattleRoleType.Chief ? role : role.chiefRole;
                    if (r != null && !bulletOver.Contains(r))
                    {
                        launchBullet(role, processData, maxHitCount, caster);
                        bulletOver.Add(r);
                    }
                }
                else
                {
                    launchBullet(role, processData, maxHitCount, caster);
                }
            }

            // This override empties _cache itself, since the base RunEvent that does so is not
            // called.
            _cache.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void launchBullet(BattleRole target,Dictionary<string, object> processData,uint hitCount,BattleRole caster)
        {
            for (int i = 0; i < bullets.Count; i++)
            {
                ReflectionData<Bullet> bullet = bullets[i];
                BattleRole aRoleTarget=target;
                var newBullet = Bullet.CreateBullet<Bullet>(bullet,behavior);
                if (newBullet is ITargetLock)
                {
                 (newBullet as ITargetLock).LockedTarget = aRoleTarget;
                }
                newBullet.Init(caster, processData);
                // Each bullet is turned toward the target position, and moveDir then copies that
                // facing.
                newBullet.LookAt(aRoleTarget.position);
                newBullet.moveDir = newBullet.Direction;
                caster.Scene.AddObject(newBullet);
            }
        }
    }
}
