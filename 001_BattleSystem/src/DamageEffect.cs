/*
 * Computes a damage amount once when the effect starts and deals it to the target on each trigger.
 * OnStart resolves the real attacker and the base damage. OnTrigger then applies crit and dodge
 * correction, shields and, for non-Loong attackers, the troop adjustment. It deals the damage
 * truncated to an integer and reports it. The effect keeps triggering while duration is nonzero.
 */
using HonorCore.Mathlib;
using HonorCore.Ref;

namespace BattleSystem
{
    public class DamageEffect : BattleEffect
    {
        public double fixedDamage;
        public ERoleProperty[] skillProperties;
        public double[] skillFactors;
        public ERoleProperty[] targetProperties;
        public double[] targetFactors;
        public ERoleProperty[] skillRateProperties;
        public double[] skillRateFactors;
        public ERoleProperty[] skillReductionProperties;
        public double[] skillReductionFactors;
        public EAttackType attackType = EAttackType.Physics;
        public double effectIgnoreDef;
        public bool isCanRepell=false;

        //扩大或脆弱
        public double damageFactor = 1;




        /// <summary>
        /// Fixed at start, while crit, dodge and shields are reapplied on each trigger, so each hit
        /// can differ.
        /// </summary>
        private double _damageResult;
        BattleRole Attacker;
        ECritStatus critStatus;
        double critRate;
        int dodgeStatus;
        public override void SetData(params object[] args)
        {
            base.SetData(args);
            DamageEffectConfig effectConfig = (DamageEffectConfig)args[0];
            fixedDamage = effectConfig.FixedDamage;
            skillProperties = effectConfig.SkillProperties;
            skillFactors = effectConfig.SkillFactors;
            targetProperties = effectConfig.TargetProperties;
            targetFactors = effectConfig.TargetFactors;
            skillRateProperties = effectConfig.SkillRateProperties;
            skillRateFactors = effectConfig.SkillRateFactors;
            skillReductionProperties = effectConfig.SkillReductionProperties;
            skillReductionFactors = effectConfig.SkillReductionFactors;
            critStatus = effectConfig.CritStatus;
            critRate = effectConfig.CritRate;
            dodgeStatus = effectConfig.DodgeStatus;
            effectIgnoreDef = effectConfig.IgnoreDefValue;
            isCanRepell = effectConfig.IsRepelled;
            attackType = effectConfig.AttackType;
        }

        public override void OnStart(BattleRole target)
        {
            // A bullet passes its root caster as the attacker, so the shooter's properties drive
            // the calculation and the damage is dealt in the shooter's name.
            Attacker = Caster is Bullet ? ((Bullet)Caster).RootCaster : Caster;
            _damageResult = damageFactor * BattleUtils.CalculateDamage(Attacker, target, attackType, skillProperties, skillFactors, targetProperties, targetFactors, skillRateProperties, skillRateFactors, skillReductionProperties, skillReductionFactors, fixedDamage, effectIgnoreDef, 0);
            // With no positive damage, the start, continued and end effects are cleared before
            // base.OnStart runs, so base sees them as null.
            if (_damageResult <= 0)
            {
                startEffect = null;
                continuedEffect = null;
                endEffect = null;
            }
            base.OnStart(target);
        }
        public override bool OnTrigger(BattleRole target)
        {
            // A target already at zero HP is skipped with a false result, the same value returned
            // once duration is zero.
            if (target.Data[ERoleProperty.Hp] <= 0)
            {
                return false;
            }

            // Filled by CorrectionDamage with the hit's outcome flags and passed on to
            // ApplyDamageAction.
            uint result = 0;
            var damage = BattleUtils.CorrectionDamage(Attacker, target, _damageResult,
                critStatus, critRate, dodgeStatus, ref result);
            var finalDamage = BattleUtils.ApplyShield(target, damage);

            if (Attacker.Data.battleRoleType != EBattleRoleType.Loong)
            {
                // The last argument is true only when this effect belongs to the attacker's Attack
                // behavior.
                finalDamage = BattleUtils.ApplyTroopArr(Attacker, target, finalDamage, Attacker.behaviors[EBehaviorType.Attack] == behavior);
            }

            // The cast truncates toward zero, e.g. 12.9 becomes 12 for both the dealt and the
            // reported amount.
            BattleUtils.ApplyDamage(Attacker, target, (int)finalDamage, ID);
            BattleUtils.ApplyDamageAction(Attacker, target, attackType, (int)finalDamage, result,ProcessData, behavior, duration);
            return duration != 0;
        }
    }
}
