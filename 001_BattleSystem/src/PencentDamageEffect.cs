/*
 * Scales damage by a configured factor. SetData loads a base damage effect description and a
 * factor clamped at 0. OnStart builds that effect and attaches it to the target only when it is a
 * DamageEffect. It also hooks the target's events so that damage effects added to the target, and
 * common attacks against it, get their damageFactor set to the factor.
 */
using HonorCore.Ref;
using HonorCore.Set;
using HonorCore.Enent;

namespace BattleSystem
{
    public class PencentDamageEffect:BattleEffect
    {
        public double pencent = 1;
        public ReflectionData<Effect> baseDamage;

        public PencentDamageEffect(long id) : base(id)
        {
        }

        public PencentDamageEffect()
        {
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            PencentDamageEffectConfig pdConfig = (PencentDamageEffectConfig)args[0];
            baseDamage = pdConfig.BaseDamage.GetObject();
            pencent = pdConfig.Pencent;
            // A negative factor becomes 0, e.g. -0.5 gives 0, while 1.5 stays 1.5.
            if (pencent < 0)
            {
                pencent = 0;
            }
        }

        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            Effect baseEffect = Effect.CreateEffect<Effect>(baseDamage, behavior);
            // A base effect of any other type is neither initialised nor added and registers no
            // EffectBeAdd handler, but the attack hook below is still registered.
            if (baseEffect is DamageEffect)
            {
                baseEffect.Init(Caster, ProcessData);
                // Registered before AddEffects, so the handler is in place when the base effect is
                // added.
                target.AddEvent(ERoleEvent.EffectBeAdd, new EventCallBack(OnEffectBeAdd), true);
                target.AddEffects(baseEffect);
            }
            target.AddEvent(ERoleEvent.OnCommonBeAttack, new EventCallBack(OnCommonBeAttack), true);
        }

        private void OnEffectBeAdd(params object[] args)
        {
            // Any DamageEffect passed in args[1] gets the factor, not only the base effect built
            // here.
            DamageEffect damageEffect = args[1] as DamageEffect;
            if (damageEffect != null)
            {
                damageEffect.damageFactor = pencent;
            }
        }

        private void OnCommonBeAttack(params object[] args)
        {
            CommonAttackSkill attackSkill = args[0] as CommonAttackSkill;
            if (attackSkill != null)
            {
                attackSkill.damageFactor = pencent;
            }
        }
    }
}
