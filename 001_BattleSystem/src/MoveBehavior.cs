/*
 * Steps a role each tick along the direction toward role.Target taken at start, at speed per 1/30
 * second, with role.Collision shortening the step. A step under 0.01 on both axes counts as a
 * stall. Every fifth stall starts a 15-frame detour that backs away at an angle and bends further
 * every five frames. From the fifteenth stall, ChangeTargetWhenSleep is tried first; if it fails,
 * a 30-frame sleep is set. OnEnd clears all stall and detour state.
 */
using HonorCore.Mathlib;
using System;
using System.Runtime.CompilerServices;

namespace BattleSystem
{

    public class MoveBehavior : Behavior
    {
        private const Double FrameTime = 1.0 / 30;

        public double speed;

        private Vector2d _moveDir;

        private int _invalidMoveCount;
        /// <summary>
        /// Which bend the detour uses: 1 for MathEx.Tangent, 2 for MathEx.TangentInverse.
        /// </summary>
        private int _wayDir;
        /// <summary>
        /// Zero means no detour is running.
        /// </summary>
        private Vector2d _wayMoveDir;
        /// <summary>
        /// Battle frame at which the detour ends.
        /// </summary>
        private int _wayMoveFrame;
        /// <summary>
        /// Direction used this tick: _moveDir, or _wayMoveDir while a detour runs.
        /// </summary>
        private Vector2d moveDir;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnStart(BattleRole role)
        {
            _moveDir = (role.Target.position - role.position).Normalized;
            role.DispatchEvent(ERoleEvent.OnStartMove);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnRefresh(BattleRole role, Behavior incomingBehavior)
        {
            MoveBehavior incomingMove = (MoveBehavior)incomingBehavior;
            _moveDir = incomingMove._moveDir;
            speed = incomingMove.speed;
            // OnStart then recomputes _moveDir from the current target and raises the start event
            // again.
            OnStart(role);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool OnUpdate(BattleRole role)
        {
            role.battle.mapZone.Update(role);
            if (_wayMoveDir == Vector2d.Zero)
            {
                moveDir = _moveDir;
            }
            else
            {
                // E.g. a detour set at frame 100 ends at 115, so frame 105 leaves 10.
                Int32 remainFrame = _wayMoveFrame - role.battle.Frame;
                _DoWayDirection(role, remainFrame);
                moveDir = _wayMoveDir;
            }
            if (moveDir == Vector2d.Zero)
            {
                // The direction of role is (0, 0), no need to move.
                return true;
            }
            Vector2d offset = moveDir * speed * FrameTime;
            role.Collision(ref offset);
            // More than 0.01 on either axis counts as progress; anything smaller is a stall.
            if (Math.Abs(offset.x) > 0.01 || Math.Abs(offset.y) > 0.01)
            {
                role.Direction = moveDir;
                role.position.Add(offset);
                return true;
            }

            _invalidMoveCount++;
            // Only every fifth stall acts; the others just keep pressing on.
            if (_invalidMoveCount % 5 != 0)
            {
                return true;
            }
            // A successful target change returns here with no detour and no counter reset;
            // otherwise the role sleeps 30 frames and counting restarts.
            if (_invalidMoveCount / 5 >= 3)
            {
                if (role.ChangeTargetWhenSleep())
                {
                    return true;
                }

                // We don't want the role walking in one hard way forever. So we give it a sleep time.
                role.sleepFrame = role.battle.Frame + 30;
                _invalidMoveCount = 0;
            }

            // The detour blends the reversed facing with its tangent, on the side chosen by
            // role.isRight.
            Vector2d backDir = role.Direction.Inversed;
            if (role.isRight)
            {
                _wayMoveDir = (backDir + MathEx.TangentInverse(backDir)).Normalized;
                _wayDir = 2;
            }
            else
            {
                _wayMoveDir = (backDir + MathEx.Tangent(backDir)).Normalized;
                _wayDir = 1;
            }
            _wayMoveFrame = role.battle.Frame + 15;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _DoWayDirection(BattleRole role, Int32 remainFrame)
        {
            // At zero the detour ends and the next tick uses _moveDir again; at 10 and 5 frames
            // left, the direction bends once more the same way.
            if (0 == remainFrame)
            {
                _wayMoveDir = Vector2d.Zero;
                return;
            }
            if (0 != (remainFrame % 5))
            {
                return;
            }
            if (1 == _wayDir)
            {
                _wayMoveDir = (_wayMoveDir + MathEx.Tangent(_wayMoveDir)).Normalized;
            }
            else
            {
                _wayMoveDir = (_wayMoveDir + MathEx.TangentInverse(_wayMoveDir)).Normalized;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool OnInterrupt(Behavior incomingBehavior, BattleRole role)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnEnd(BattleRole role)
        {
            role.battle.mapZone.Update(role);
            _invalidMoveCount = 0;
            _wayDir = 0;

            _wayMoveDir = Vector2d.Zero;
            _wayMoveFrame = 0;
            role.DispatchEvent(ERoleEvent.OnEndMove);
        }
    }
}
