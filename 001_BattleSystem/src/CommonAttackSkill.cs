/*
 * Deals one hit of damage to the caster's current target, either at once or, for bullet skills,
 * after a wait that stands in for the bullet's flight. OnEvent fills the shared _cache with the
 * target and calls RunEvent. RunEvent either calls DamageAciton directly or schedules it on the
 * battle trigger. DamageAciton picks the damage config and raises the attack events, then runs the
 * dodge, damage, effect, crit, shield and troop steps before applying the result.
 * CommonAttackSkillConfig.GetObject builds the skill and copies the bullet and damage settings
 * onto it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BattleSystem {
    internal class CommonAttackSkill : EffectSkill {

        public DamageEffectConfig DamageConfig;

        /// <summary>
        /// 无视防御力
        /// </summary>
        public double ignoreDefValue;
        /// <summary>
        /// 子弹飞行速度
        /// </summary>
        public double flySpeed;

        public bool isBullet;

        public long skillId;

        private DamageEffectConfig DConfig;
        
        private BattleRole mTarget;

        [MethodImpl (MethodImplOptions.NoInlining)]
        protected override void TargetFilter(BattleRole caster, List<BattleRole> targets) {
            targets.Clear();
            if (caster.Target != null) {
                targets.Add(caster.Target);
            }
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public override void OnEvent(BattleRole caster, Dictionary<string, object> processData) {
            TargetFilter(caster, _cache);
            RunEvent(caster, processData);
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        protected override void RunEvent (BattleRole caster, Dictionary<string, object> processData) {
            if (caster.Target == null) {
                return;
            }
            mTarget = caster.Target;
            if (isBullet) {
                caster.Scene.DispatchEvent(EBulletEvent.AnalogBulletViewAdd, Config, caster, caster.Target, caster.StrengthenCount);
                double distance = caster.position.Distance(caster.Target.position);
                var bulletTarget = mTarget;
                // The wait is the distance divided by the distance covered per step (flySpeed /
                // 30), truncated by the int cast; for example, a distance of 10 and a flySpeed of
                // 60 give 10 / 2 = 5.
                caster.battle.Trigger.WaitForTrigger((int)(distance / (1d / 30d * flySpeed)), () => {
                    // Uses the target captured at launch, so a later RunEvent on this skill does
                    // not change whom an earlier bullet hits.
                    DamageAciton(caster, bulletTarget, processData, 0d);
                });
            } else {
                DamageAciton (caster, mTarget, processData, 0);
            }
            _cache.Clear();
        }


        [MethodImpl (MethodImplOptions.NoInlining)]
        private void DamageAciton(BattleRole caster, BattleRole target, Dictionary<string, object> processData, double distance) {
            // Checked when the hit lands, so a bullet whose target dies in flight does no damage
            // and raises no events.
            if (target == null || target.Data[ERoleProperty.Hp] <= 0) {
                return;
            }
            DConfig = DamageConfig;
            // A replacement config on the caster, keyed by the base config's id, overrides the
            // skill's own for this hit only; DamageConfig itself stays unchanged.
            if (caster.ReplaceEffectsConfigs.ContainsKey(DamageConfig.id)) 
                DConfig = (DamageEffectConfig)caster.ReplaceEffectsConfigs[DamageConfig.id];

            ignoreDefValue = DConfig.IgnoreDefValue;
            // Reset before the attack events are raised and read after them, so whatever value the
            // formula sees was set during this hit.
            damageFactor = 1d;
            
            caster.DispatchEvent(ERoleEvent.OnCommonAttack, this, target, caster);
            target.DispatchEvent(ERoleEvent.OnCommonBeAttack, this, target, caster);

            double damageBeforeCrit = 0;
            
            uint damageFlags = 0;
            // When this check returns true, the damage stays 0 and no effects are added, but the
            // crit, shield and apply steps below still run with 0 and the flags set here.
            if (!BattleUtils.CorrectionDamage_Dodge(caster, target, DConfig.DodgeStatus, ref damageFlags)) {
                damageBeforeCrit = damageFactor * BattleUtils.CalculateDamage(caster, target, DConfig.AttackType,
                                   DConfig.SkillProperties, DConfig.SkillFactors,
                                   DConfig.TargetProperties, DConfig.TargetFactors,
                                   DConfig.SkillRateProperties, DConfig.SkillRateFactors,
                                   DConfig.SkillReductionProperties,DConfig.SkillReductionFactors,
                                   DConfig.FixedDamage, DConfig.IgnoreDefValue, distance);
                if (skillEffects.Count > 0) {
                    // A probability of exactly 1 skips the random draw, so no value is taken from
                    // the battle's random sequence.
                    if (effectProbability == 1 || caster.battle.Random.randomDouble() < effectProbability) {
                        foreach (var r in skillEffects) {
                            
                            var effect = Effect.CreateEffect<Effect>(r, behavior);
                            effect.Init(caster, processData);
                            target.AddEffects(effect);

                        }
                    }
                }
            }

            // The crit step adds its flag to those of the dodge step.
            var damageFinal = BattleUtils.CorrectionDamage_Crit(caster, target, damageBeforeCrit, DConfig.CritStatus, DConfig.CritRate, ref damageFlags);
            damageFinal = BattleUtils.ApplyShield(target, damageFinal);
            // The int cast truncates toward zero, so 12.9 becomes 12.
            int damageFinalInt = (int)BattleUtils.ApplyTroopArr(caster, target, damageFinal, true);

            // The damage is recorded under the skill's Config.id, not the id of the damage config.
            BattleUtils.ApplyDamage(caster, target, damageFinalInt, Config.id);
            BattleUtils.ApplyDamageAction(caster, target, DConfig.AttackType, damageFinalInt, damageFlags, processData);
        }

        public double damageFactor = 1d;
    }

    [Serializable]
    public class CommonAttackSkillConfig : EffectSkillConfig {

        public readonly BattleEffectConfig damageConfig;

        public readonly bool isBullet;
        public readonly double bulletSpeed;

        [HonorCore.Config.ConfigAsset]
        public readonly string StartEffect;

        [HonorCore.Config.ConfigAsset]
        public readonly string ContinueEffect;

        [HonorCore.Config.ConfigAsset]
        public readonly string[] ContinueEffectAdd;

        [HonorCore.Config.ConfigAsset]
        public readonly string EndEffect;

        public readonly double TimeOut;

        public readonly double Angle;

        [MethodImpl (MethodImplOptions.NoInlining)]
        public override BattleSkill GetObject() {
            var skill = new CommonAttackSkill();
            SetData(skill);
            skill.isBullet = isBullet;
            skill.skillId = id;
            // damageConfig has to be a DamageEffectConfig, because the as cast yields null
            // otherwise and the next line reads from the result.
            skill.DamageConfig = damageConfig as DamageEffectConfig;
            // This is only a starting value; DamageAciton overwrites it from the active damage
            // config on each hit.
            skill.ignoreDefValue = skill.DamageConfig.IgnoreDefValue;
            skill.flySpeed = bulletSpeed;
            return skill;
        }

        public readonly double[] Offset = new double[3];
    }
}
