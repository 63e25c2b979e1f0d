/*
 * On start, raises RoleDead with the dying role as argument, and OnInterrupt returns false for any
 * incoming behavior.
 */
using System.Runtime.CompilerServices;

namespace BattleSystem
{
    using HonorCore.Mathlib;

    public class DeathBehavior : Behavior
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnStart(BattleRole role)
        {
            // 触发一个角色死亡的事件.
            role.DispatchEvent(EBattleRoleEvent.RoleDead, role);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool OnInterrupt(Behavior incomingBehavior, BattleRole role)
        {
            return false;
        }
    }
}
