/*
 * Drives a bullet that chains from target to target, one 1/30-second tick per OnDummyRoleUpdate
 * call. SetData loads jump range, pause, return and follow settings. OnDummyRoleStart resets the
 * chain and, in follow mode, adds a placeholder role; OnBulletEnd undoes that. Each tick does one
 * of three things: it waits out the pause after a hit, it chases _lockedTarget, or, after
 * maxHitCount hits, it flies back to _startPos. _chainCount is the shared progress value and goes
 * one past maxHitCount when the return finishes.
 */
using HonorCore.Mathlib;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BattleSystem
{

    public class ChainBullet : Bullet, ITargetLock
    {
        private const Double FrameTime = 1.0 / 30;

        public Boolean repeatHit;

        public Boolean isFollow;

        /// <summary>
        /// Reused candidate list, cleared after each chase tick so no list is allocated per jump.
        /// </summary>
        private readonly List<BattleRole> _sceneObjCache = new List<BattleRole>();

        private BattleRole _lockedTarget;

        public Double jumpInterval;

        private UInt32 _chainCount;

        /// <summary>
        /// Countdown of the pause after a hit; jumpInterval holds the value it restarts from.
        /// </summary>
        private Double _jumpInterval;

        private Boolean _isBack;

        public Double JumpDistance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Math.Sqrt(_jumpDistanceSquared);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _jumpDistanceSquared = value * value;
            }
        }

        /// <summary>
        /// Kept squared so target filtering compares squared distances, e.g. a JumpDistance of 5 is
        /// stored as 25.
        /// </summary>
        private Double _jumpDistanceSquared;

        private BattleRole _dummyCaster;
        private Vector2d _startPos;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Boolean OnDummyRoleUpdate()
        {
            timePassed += FrameTime;
            // Out of lifetime.
            if (timePassed > timeOut)
            {
                return false;
            }

            // The _chainCount check means the interval loaded by SetData does not delay the first
            // flight.
            if (_jumpInterval > 0 && _chainCount > 0)
            {
                _jumpInterval -= FrameTime;
                return true;
            }

            // Without _isBack, or once the return has finished, the bullet ends here.
            if (_chainCount >= maxHitCount)
            {
                if (!_isBack || _chainCount > maxHitCount)
                {
                    return false;
                }

                Vector2d dir = _startPos - position;
                Double distance = position.Distance(_startPos);
                if (distance > 0)
                {
                    dir /= distance;
                    Direction = dir;
                }
                // Arrival means being within one tick's step, e.g. speed 6 gives 0.2 units; this
                // increment pushes _chainCount past maxHitCount.
                if (distance < speed * FrameTime)
                {
                    _chainCount++;
                }
                else
                {
                    position += dir * speed * FrameTime;
                }
            }
            else
            {
                Vector2d normalizedDirection = _lockedTarget.position - position;
                Double distanceToTarget = position.Distance(_lockedTarget.position);
                if (distanceToTarget > 0)
                {
                    normalizedDirection /= distanceToTarget;
                }
                if (normalizedDirection != Vector2d.Zero)
                {
                    Direction = normalizedDirection;
                }

                // Contact: snap onto the target, count the hit, restart the pause and apply the
                // hit before choosing the next target.
                if (distanceToTarget < speed * FrameTime)
                {
                    position = _lockedTarget.position;
                    _chainCount++;
                    _jumpInterval = jumpInterval;
                    OnBulletHit(_lockedTarget);

                    // With repeatHit the history is wiped, so only the target just hit is
                    // excluded.
                    if (repeatHit)
                    {
                        hitChecker.Clear();
                    }
                    hitChecker.Add(_lockedTarget.UUID);

                    // Candidates are filtered by jump range and posLimitMask, shuffled by a random
                    // sort and stripped of anything in hitChecker; if none remain, _lockedTarget
                    // is left unchanged.
                    caster.GetInteractiveRolesAndStatusCheck(targetType, _sceneObjCache, null, null);
                    BattleUtils.BattleTargetFilter(this, _sceneObjCache, _jumpDistanceSquared, posLimitMask);
                    BattleUtils.BattleTargetSort(this, _sceneObjCache, targetType, ESortStyleType.Random, ESortOrderType.Descending, ERoleProperty.None, 1, 0);
                    _sceneObjCache.RemoveAll((roleObj) => hitChecker.Contains(roleObj.UUID));

                    if (_sceneObjCache.Count > 0)
                    {
                        _lockedTarget = _sceneObjCache[0];
                    }
                }
                else
                {
                    position += normalizedDirection * speed * FrameTime;
                }
                _sceneObjCache.Clear();
            }

            if (isFollow)
            {
                RootCaster.position = position;
                RootCaster.Direction = Direction;
            }

            // At exactly maxHitCount the bullet continues only to fly back. With maxHitCount 3 and
            // _isBack set, the third hit returns true, and after arrival _chainCount is 4, so this
            // returns false.
            if (_jumpInterval > 0 || _chainCount < maxHitCount)
            {
                return true;
            }
            if (_chainCount > maxHitCount)
            {
                return false;
            }
            return _isBack;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnDummyRoleStart()
        {
            // Zero is treated as one, so at least one hit happens.
            if (0 == maxHitCount)
            {
                maxHitCount = 1;
            }

            _chainCount = 0;
            // The return point is captured only when returning is enabled.
            if (_isBack)
            {
                _startPos = RootCaster.position;
            }

            // Adds a one-hp placeholder in RootCaster's camp at its position and facing, and
            // disables caster until OnBulletEnd.
            if (isFollow)
            {
                _dummyCaster = new BattleRole(RootCaster.Scene);
                _dummyCaster.Camp = RootCaster.Camp;

                BattleRoleData data = new BattleRoleData();
                data.sid = -1;
                data.SetBaseProperty(ERoleProperty.Hp, 1);
                data.SetBaseProperty(ERoleProperty.MaxHp, 1);
                data.battleRoleType = EBattleRoleType.Bullt;

                RootCaster.Scene.AddObject(_dummyCaster);
                _dummyCaster.Init(_dummyCaster.behaviors[EBehaviorType.Idle], data);
                _dummyCaster._isNoGetNewEffect = true;
                _dummyCaster.position = RootCaster.position;
                _dummyCaster.Direction = RootCaster.Direction;
                caster.Enable = false;
            }
            base.OnDummyRoleStart();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnBulletEnd()
        {
            _lockedTarget = null;
            if (isFollow)
            {
                RootCaster.Scene.RemoveObject(_dummyCaster);
                caster.Enable = true;
            }

            // The follower is put back at the start point only when both flags are set.
            if (_isBack && isFollow)
            {
                RootCaster.position = _startPos;
            }

            base.OnBulletEnd();
        }

        public BattleRole LockedTarget
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _lockedTarget; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _lockedTarget = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetData(params Object[] args)
        {
            base.SetData(args);
            // args[0] must be a ChainBulletConfig; the cast throws for any other type.
            ChainBulletConfig data = (ChainBulletConfig)args[0];
            JumpDistance = data.JumpDistance;
            jumpInterval = _jumpInterval = data.JumpInterval;
            _isBack = data.IsBack;
            isFollow = data.IsFollow;
        }
    }
}
