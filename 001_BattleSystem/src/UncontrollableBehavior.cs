/*
 * Duration is fixed at zero, and OnInterrupt returns true exactly when
 * role.CheckIsUncontrollable() reports false, so the answer follows the role's current state.
 */
using System.Runtime.CompilerServices;

namespace BattleSystem
{
    using HonorCore.Mathlib;

    public class UncontrollableBehavior : Behavior
    {
        public override double Duration
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 0; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool OnInterrupt(Behavior incomingBehavior, BattleRole role)
        {
            return !role.CheckIsUncontrollable();
        }
    }
}
