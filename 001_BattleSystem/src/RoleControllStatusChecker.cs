/*
 * Reports a role as out of control when it is dead or uncontrollable. BattleAI lists this as a
 * negative condition on every decision it loads, so it blocks them all.
 */
namespace BattleSystem
{
    class RoleControllStatusChecker : AI.IStatusChecker
    {
        private BattleRole role;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RoleControllStatusChecker(BattleRole role)
        {
            this.role = role;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Check()
        {
            return role.CheckDeath() || role.CheckIsUncontrollable();
        }
    }
}
