/*
 * A status check that reports true only when the role stands exactly on the destination set by
 * SetDestination.
 */
using HonorCore.Mathlib;

namespace BattleSystem
{
    class DestinationArrivalChecker : AI.IStatusChecker
    {
        private BattleRole role;
        private Vector2d destination;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetDestination(double destinationX, double destinationY)
        {
            destination.Set(destinationX, destinationY);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Check()
        {
            // A squared distance is never negative, so this passes only at zero distance, not when
            // the role is merely nearby.
            return role.position.DistanceSquared(destination) <= 0;
        }
    }
}
