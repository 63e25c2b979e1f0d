/*
 * Spawns one bullet per configured template from the role, facing the role's direction.
 * Target-locking bullets are locked onto the role's current target and are skipped when the role
 * has none.
 */
using HonorCore.Ref;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BattleSystem
{
    public class BulletSkill : BattleSkill
    {
        /// <summary>
        /// Templates only: each OnEvent builds new bullets from them through Bullet.CreateBullet.
        /// </summary>
        public List<ReflectionData<Bullet>> bullets = new List<ReflectionData<Bullet>>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnEvent(BattleRole role, Dictionary<string, object> processData)
        {
            foreach (ReflectionData<Bullet> bullet in bullets)
            {
                var newBullet = Bullet.CreateBullet<Bullet>(bullet,behavior);
                if (newBullet is ITargetLock)
                {
                    if (role.Target == null)
                    {//锁定子弹，但没有目标的情况,不放出技能
                        continue;
                    }
                    (newBullet as ITargetLock).LockedTarget = (role.Target);
                }
                newBullet.Init(role, processData);
                // Direction and moveDir are both taken from the role after Init.
                newBullet.Direction = role.Direction;
                newBullet.moveDir = role.Direction;
                role.Scene.AddObject(newBullet);
            }
        }
    }
}
