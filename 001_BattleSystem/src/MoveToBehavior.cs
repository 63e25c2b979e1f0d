/*
 * Moves a role in a straight line to a fixed destination at speed per 1/30 second, with no
 * collision check. The direction is set in OnStart, and set again when a refresh brings a new
 * destination and speed. OnUpdate returns false once the role has been snapped onto the
 * destination.
 */
using HonorCore.Mathlib;
using System;
using System.Runtime.CompilerServices;

namespace BattleSystem
{
    public class MoveToBehavior : Behavior
    {
        private const Double FrameTime = 1.0 / 30;

        public Vector2d destination = Vector2d.Zero;
        public double speed;

        private Vector2d _moveDir;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnStart(BattleRole role)
        {
            _moveDir = (destination - role.position).Normalized;
            role.DispatchEvent(ERoleEvent.OnStartMove);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnRefresh(BattleRole role, Behavior incomingBehavior)
        {
            MoveToBehavior incommingMove = (MoveToBehavior)incomingBehavior;
            destination = incommingMove.destination;
            speed = incommingMove.speed;
            OnStart(role);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool OnUpdate(BattleRole role)
        {
            // The arrival threshold is one tick's step, compared squared: speed 3 gives a 0.1
            // step, so a squared distance under 0.01 ends the move.
            Double remain = speed * FrameTime;
            // 如果已经到达方向坐标，我们认为是动作已经结束.
            if (role.position.DistanceSquared(destination) < (remain * remain))
            {
                role.position = destination;
                return false;
            }
            Vector2d offset = _moveDir * speed * FrameTime;
            role.Direction = _moveDir;
            role.position.Add(offset);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool OnInterrupt(Behavior incomingBehavior, BattleRole role)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnEnd(BattleRole role)
        {
            // Registers the final position with mapZone, since OnUpdate never does.
            role.battle.mapZone.Update(role);
            role.DispatchEvent(ERoleEvent.OnEndMove);
        }
    }
}
