/*
 * A bullet that flies from its start point to a target position. The target can be refreshed each
 * tick from the locked role, or the bullet can follow a straight timed interpolation.
 * OnDummyRoleStart fixes the start and target points, and any speed above 99 counts as instant and
 * jumps straight to the target. Each OnDummyRoleUpdate moves the bullet and then calls
 * BaseOnDummyRoleUpdate, which advances time, checks for hits, fires periodic triggers and decides
 * whether the bullet stays alive. The trigger and end handlers pass the locked role to any
 * TargetLockSkill before running it.
 */
using System;
using System.Collections.Generic;
using HonorCore;
using HonorCore.Mathlib;

namespace BattleSystem
{
    public class TrackBullet : Bullet, ITargetLock, IParabolicMotion
    {
        private BattleRole _lockedTarget;
        private Vector2d _startPos, _targetPos;
        private double[] _offsetPos;
        public bool isTrack;
        public bool isFlyByTimeout;
        private bool _parabolicEnable;
        private double _angle;

        public BattleRole LockedTarget
        {
            get { return _lockedTarget; }
            set { _lockedTarget = value; }
        }

        //当前进度
        public double Progress => _startPos.Distance(position) / _startPos.Distance(_targetPos);

        public bool ParabolicEnable
        {
            get { return _parabolicEnable;}
            set { _parabolicEnable = value; }
        }
        public double Angle
        {
            get { return _angle; }
            set { _angle = value; }
        }

        /// <summary>
        /// For instant bullets this is 0, because _startPos is taken after the jump to the target.
        /// </summary>
        public double Distance => _startPos.Distance(_targetPos);

        private List<BattleRole> targetCache = new List<BattleRole>();

        //比如在策划看来self的中心在角色脚底，而游戏中一般是角色中心
        //因此这里需要偏移
        public double[] Offset
        {
            get { return _offsetPos; }
        }

        public override void OnDummyRoleStart()
        {
            base.OnDummyRoleStart();

            // _startPos has not been set yet at this point, so a null target uses the current
            // position.
            _targetPos = LockedTarget == null ? position : LockedTarget.position;

            // Instant case: the bullet jumps to the target, and if any skills are in list 0, the
            // trigger clock is reset.
            if (speed > 99)
            {
                position = _targetPos;

                if (bulletSkills != null)
                {
                    if (bulletSkills[0].Count > 0)
                    {
                        lastTriggerPassed = 0;
                    }
                }
            }

            // The start point is recorded after a possible jump, so Progress and Distance measure
            // from the landing point.
            _startPos = position;
        }
        protected override bool OnDummyRoleUpdate()
        {
            // When tracking, the target follows the role each tick. If the role is gone, the
            // bullet heads back to its start point.
            if (isTrack) _targetPos = LockedTarget == null ? _startPos : LockedTarget.position;
            if (isFlyByTimeout)
            {
                // The lerp uses timePassed from before this tick, because BaseOnDummyRoleUpdate
                // advances it afterwards. For example, timePassed 0.5 with timeOut 1 puts the
                // bullet at the midpoint.
                position = HonorCore.Mathlib.Vector2d.Lerp(_startPos, _targetPos, timePassed / timeOut);
                // The non-short-circuit & makes sure BaseOnDummyRoleUpdate runs even after the
                // timeout check is false.
                return (timePassed < timeOut) & BaseOnDummyRoleUpdate();
            }

            Vector2d moveDir = _targetPos - position;
            double distance = position.Distance(_targetPos);
            // A zero distance skips the division and keeps the previous direction.
            if (distance > 0)
            {
                moveDir /= distance;

                Direction = moveDir;
            }

            bool alive;
            // If the target is closer than one tick's step, the bullet snaps onto it instead of
            // overshooting. Reaching it ends the bullet only when isClearWhenMaxAttackCount is
            // set.
            if (distance < speed * BattleDefine.FRAME_DELTA)
            {
                position = _targetPos;
                alive = !isClearWhenMaxAttackCount;
            }
            else
            {
                position += moveDir * speed * BattleDefine.FRAME_DELTA;
                alive = true;
            }

            return alive & BaseOnDummyRoleUpdate();
        }

        private bool BaseOnDummyRoleUpdate()
        {
            // Without a caster, the bullet ends at once, before any time is counted.
            if (caster == null) return false;

            timePassed += BattleDefine.FRAME_DELTA;
            if (timePassed > timeOut)
            {
                return false;
            }

            if (collisionRadiusSquared > 0)
            {
                // A maxHitCount of 0 means hits are unlimited.
                if (maxHitCount == 0 || maxHitCount > hitCount)
                {
                    List<BattleRole> targets = caster.GetInteractiveRolesAndStatusCheck(targetType, targetCache);

                    BattleUtils.BattleTargetFilter(this, targets, collisionRadiusSquared, posLimitMask);

                    // An instant bullet that finds no one in targetCache ends immediately.
                    if (speed > 99 && targetCache.Count < 1)
                    {
                        return false;
                    }

                    foreach (BattleRole role in targets)
                    {
                        if (maxHitCount != 0 && hitCount >= maxHitCount) break;
                        // Roles already hit, tracked by UUID, are skipped, so each role is hit at
                        // most once.
                        if (hitChecker.Contains(role.UUID)) continue;

                        hitCount++;
                        hitChecker.Add(role.UUID);
                        OnBulletHit(role);
                    }

                    // The shared list is emptied so it can be reused on the next tick.
                    targetCache.Clear();
                }
            }

            if (triggerInterval > 0)
            {
                // This catches up on missed triggers. For example, an interval of 0.1 with 0.25
                // elapsed fires 2 triggers, moves lastTriggerPassed on by 0.2 and carries 0.05
                // forward.
                uint triggerCount = (uint)Math.Floor((timePassed - lastTriggerPassed) / triggerInterval);
                for (uint i = 0; i < triggerCount; i++)
                {
                    lastTriggerPassed += triggerInterval;

                    OnBulletTrigger();
                }
            }

            if (isClearWhenMaxAttackCount)
            {
                if (maxHitCount == 0)
                {
                    return true;
                }
                else
                {
                    // The bullet stays alive only while hits remain.
                    return maxHitCount > hitCount;
                }
            }

            return true;
        }

        protected override void OnBulletTrigger()
        {
            foreach (IActionEvent bulletSkill in bulletSkills[1])
            {
                // Target-lock skills receive the current locked role before their event runs.
                if (bulletSkill is TargetLockSkill)
                {
                    (bulletSkill as TargetLockSkill).AddTarget(LockedTarget);
                }

                bulletSkill.OnEvent(this, processData);
            }
        }

        protected override void OnBulletEnd()
        {
            foreach (IActionEvent bulletSkill in bulletSkills[2])
            {
                if (bulletSkill is TargetLockSkill)
                {
                    (bulletSkill as TargetLockSkill).AddTarget(LockedTarget);
                }

                bulletSkill.OnEvent(this, processData);
            }

            // The locked role is cleared only after every end skill has received it.
            LockedTarget = null;
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            TrackBulletConfig trackBulletData = (TrackBulletConfig)args[0];

            ParabolicEnable = trackBulletData.ParabolicEnable;
            Angle = trackBulletData.Angle;
            isTrack = trackBulletData.IsTrack;
            _offsetPos = trackBulletData.Offset;
            isFlyByTimeout = trackBulletData.IsFlyByTimeout;
            // A wrong length is only logged; the offset array is still stored.
            if (_offsetPos.Length != 3)
            {
                HonorCore.Log.Error("TrackBullet 子弹位置偏移量格式有误! id :" + trackBulletData.id);
            }
        }
    }
}
