using HonorCore.Ref;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BattleSystem
{
    public class BulletSkill : BattleSkill
    {
        public List<ReflectionData<Bullet>> bullets = new List<ReflectionData<Bullet>>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnEvent(BattleRole role, Dictionary<string, object> processData)
        {
            // Bullets are fired in the caster's facing and never aimed at a target position.
            foreach (ReflectionData<Bullet> bullet in bullets)
            {
                var temp = Bullet.CreateBullet<Bullet>(bullet,behavior);
                if (temp is ITargetLock)
                {
                    if (role.Target == null)
                    {//锁定子弹，但没有目标的情况,不放出技能
                        continue;
                    }
                    (temp as ITargetLock).LockedTarget = (role.Target);
                }
                temp.Init(role, processData);
                temp.Direction = role.Direction;
                temp.moveDir = role.Direction;
                role.Scene.AddObject(temp);
            }
        }
    }
}
