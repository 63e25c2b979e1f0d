/*
 * A bullet that moves straight along moveDir at its speed every tick.
 */
namespace BattleSystem
{
    public class PunctureBullet : Bullet
    {
        protected override bool OnDummyRoleUpdate()
        {
            position += moveDir * speed * BattleDefine.FRAME_DELTA;
            return base.OnDummyRoleUpdate();
        }
    }
}
