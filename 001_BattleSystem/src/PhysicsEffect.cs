/*
 * Holds a vertical speed for a battle effect, 10 by default, which SetData replaces with the
 * config value.
 */
using HonorCore.Ref;
using HonorCore.Set;

namespace BattleSystem
{
    public class PhysicsEffect : BattleEffect
    {
        public double verticalSpeed = 10;

        public PhysicsEffect()
        {
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            PhysicsEffectConfig config = (PhysicsEffectConfig)args[0];
            verticalSpeed = config.VerticalSpeed;
        }
    }
}
