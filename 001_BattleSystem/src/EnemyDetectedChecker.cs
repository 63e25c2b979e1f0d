/*
 * Reports whether a role has detected a live enemy, but only after the role has been released from
 * its opening approach. That release is latched in isArriveCenter. It can come from closing on the
 * battle center, from an awake frame passing, or from the wall-bowman rule. Once set it stays set,
 * and it clears the role's aggroLock. After that, the check depends only on the current target
 * existing and not being dead.
 */
using HonorCore.Mathlib;

namespace BattleSystem
{
    public class EnemyDetectedChecker : AI.IStatusChecker
    {
        private BattleRole role;
        private bool isArriveCenter;
        readonly double posOffset;
        private double arrivePosy;
        private Vector2d battleCenter;
        private int awakeTime;

        /// <summary>
        /// The arrival band reaches one line offset (BattleDefine.lineOffset) beyond the attack
        /// range given to SetCenter.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EnemyDetectedChecker(BattleRole role)
        {
            this.role = role;
            this.posOffset = BattleDefine.lineOffset;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Check()
        {
            if (!isArriveCenter)
            {
                // Only the vertical gap counts. With SetCenter(5, c) the band is 12, so a gap of
                // 11.9 releases the role and a gap of 12 does not. Before SetCenter the band is 0,
                // so this test can never pass.
                if (MathEx.Abs(role.position.y - battleCenter.y) < arrivePosy)
                {
                    role.aggroLock = false;
                    isArriveCenter = true;
                }
                // An awake time of 0 disables this timer. Otherwise release comes on the first
                // frame strictly after it.
                if (awakeTime != 0 && role.battle.Frame > awakeTime)
                {
                    role.aggroLock = false;
                    isArriveCenter = true;
                }
                if (role.Data.battleRoleType == EBattleRoleType.WallBowMan
                    && (role.battle.BattleIndex > 0 || role.battle.isNoChief))
                {
                    role.aggroLock = false;
                    isArriveCenter = true;
                }
                if (!isArriveCenter)
                {
                    return false;
                }
            }
            if (role.Target == null)
            {
                return false;
            }
            return !role.Target.CheckDeath();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetAwakeTime(int time)
        {
            awakeTime = time;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetCenter(double attack, Vector2d center)
        {
            arrivePosy = posOffset + attack;
            battleCenter = center;
        }
    }
}
