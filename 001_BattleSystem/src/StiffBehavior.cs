/*
 * OnInterrupt returns true only after beenInterrupted is set and the incoming behavior is not an
 * IdleBehavior.
 */
using System.Runtime.CompilerServices;

namespace BattleSystem
{
    using HonorCore.Mathlib;

    public class StiffBehavior : Behavior
    {
        public bool beenInterrupted = false;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool OnInterrupt(Behavior incomingBehavior, BattleRole role)
        {
            return (beenInterrupted && !(incomingBehavior is IdleBehavior));
        }
    }
}
