/*
 * Forces the role it is applied to to lock onto the effect's caster while the effect lasts, and
 * clears that lock when it ends. A caster applying it to itself changes nothing.
 */
using HonorCore.Ref;
using HonorCore.Mathlib;
namespace BattleSystem
{
    public class TauntEffect : BattleEffect
    {
        public TauntEffect(long id) : base(id) { }
        public TauntEffect() { }
        public override void SetData(params object[] args)
        {
            base.SetData(args);
        }
        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            if (target != this.Caster)
                target.SetLockTarget(this.Caster);
        }
        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            if (target != this.Caster)
                target.SetLockTarget(null);
        }
    }
}
