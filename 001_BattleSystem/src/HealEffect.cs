/*
 * Heals a target. OnStart computes the heal once from the caster, the target, the scaling
 * properties and factors, and a fixed amount. It truncates that to an integer, applies crit
 * correction, and stores both the amount and a crit flag. Each OnTrigger then adds the stored
 * amount to the target's Hp, capped at its real max Hp, raising it by addValue when the target has
 * the configured statuses. It then dispatches RoleHealed with the amount applied.
 */
using HonorCore.Ref;
using HonorCore.Set;

namespace BattleSystem
{
    public class HealEffect : BattleEffect
    {
        public double fixedHeal;
        public EAttackType healType = EAttackType.Attack;
        public ERoleProperty[] skillProperties;
        public double[] skillFactors;

        public ECritStatus critStatus;
        public double critRate;

        private double _healResult;
        private bool isCrit;

        public uint statusMask;
        public double addValue;

        public HealEffect(long id) : base(id)
        {
        }

        public HealEffect()
        {
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            HealEffectConfig config = (HealEffectConfig)args[0];
            fixedHeal = config.FixedHeal;
            skillProperties = config.SkillProperties;
            skillFactors = config.SkillFactors;
            healType = config.HealType;
            critStatus = config.CritStatus;
            critRate = config.CritRate;
            statusMask = BattleUtils.CombineMask<ERoleStatus>(config.status);
            addValue = config.addValue;
        }


        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            // The int cast drops the fraction before crit correction, e.g. 123.7 becomes 123.
            _healResult = (int)BattleUtils.CalculateHeal(Caster, target, healType, skillProperties, skillFactors, fixedHeal);
            uint critState = 0u;
            // The crit-corrected value replaces the heal, and critState sets the flag sent with
            // the event.
            _healResult = BattleUtils.CorrectionDamage_Crit(Caster, _healResult, critStatus, critRate, ref critState);
            isCrit = (critState & (uint)ECritState.Crit) != 0;
        }

        public override bool OnTrigger(BattleRole target)
        {
            // A dead target gets no heal and no event, but the return value still follows
            // duration.
            if (!target.StatusCheck((uint)ERoleStatus.Death))
            {
                double tempHp = target.Data[ERoleProperty.Hp];
                double hpleft;
                // Bonus example: a stored heal of 100 with addValue 0.2 gives 120 when the target
                // passes StatusCheckMore for statusMask.
                if (addValue != 0 && target.StatusCheckMore(statusMask))
                {
                    hpleft = _healResult * (1 + addValue);
                }
                else
                {
                    hpleft = _healResult;
                }

                tempHp += (int)hpleft;
                // On overshoot the reported amount becomes the Hp actually restored: Hp 900, max
                // 1000 and heal 150 set Hp to 1000 and report 100.
                if (tempHp > target.Data.realMaxHp)
                {
                    tempHp = target.Data.realMaxHp;
                    hpleft = target.Data.realMaxHp - target.Data[ERoleProperty.Hp];
                }

                target.Data.SetBaseProperty(ERoleProperty.Hp, tempHp);
                target.DispatchEvent(EBattleRoleEvent.RoleHealed, target, this, (int)hpleft, isCrit);
            }

            // Returns true only when duration is nonzero, including for dead targets.
            return duration != 0;
        }
    }
}
