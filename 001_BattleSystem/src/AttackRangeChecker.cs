/*
 * Answers whether a role's current target is within, or beyond, a set attack range, for use as an
 * AI status check. The range is kept squared, so Check compares it with the squared distance from
 * the role to its target and needs no square root. A role with no target reports false in either
 * mode.
 */
using HonorCore.Mathlib;

namespace BattleSystem
{
    public class AttackRangeChecker : AI.IStatusChecker
    {
        public enum eCheckMode
        {
            InRange,
            OutMaxRange
        }
		private BattleRole _role;
		/// <summary>
		/// Holds the range squared: SetAttackRange(3) stores 9, and GetAttackRange returns that 9,
		/// not 3.
		/// </summary>
		private double _distanceSquared;
        private eCheckMode _mode;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public AttackRangeChecker(BattleRole role, eCheckMode mode)
        {
            _role = role;
            _mode = mode;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetAttackRange(double distance)
        {
            _distanceSquared = distance * distance;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public double GetAttackRange()
        {
            return _distanceSquared;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Check()
        {
            if(_role.Target != null)
            {
                double distanceSquared = _role.position.DistanceSquared(_role.Target.position);
                switch (_mode)
                {
                    case eCheckMode.InRange:
                        // The boundary is inclusive. With range 3, a target exactly 3 away
                        // (squared 9) is in range, and OutMaxRange below is false for it.
                        return distanceSquared <= _distanceSquared;
                    case eCheckMode.OutMaxRange:
                        return distanceSquared > _distanceSquared;
                }
            }
            return false;
        }
    }
}
