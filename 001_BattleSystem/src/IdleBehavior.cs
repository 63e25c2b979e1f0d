/*
 * Has no per-tick logic of its own, and OnInterrupt returns true for any incoming behavior.
 */
using System.Runtime.CompilerServices;

namespace BattleSystem
{
    using HonorCore.Mathlib;

    public class IdleBehavior : Behavior
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool OnInterrupt(Behavior incomingBehavior, BattleRole role)
        {
            return true;
        }
    }
}
