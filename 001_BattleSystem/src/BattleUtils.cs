/*
 * Computes combat numbers and resolves hits for battle roles. It covers heal, shield and damage
 * amounts built from weighted role properties, dodge and crit rolls, shield absorption, troop
 * matchup bonuses, HP changes and the events each hit dispatches. The formula constants are static
 * fields that Awake loads from config, so Awake has to run before the math for the config values
 * to take effect. The dodge and crit rolls draw from the battle's random source and record their
 * outcome as bits in a briefMask, which ApplyDamageAction later reads to choose which events to
 * send. Target selection combines three steps: Query collects the roles a QueryFilterFun accepts,
 * BattleTargetFilter prunes them by position type and range, and BattleTargetSort orders them and
 * expands troop relations.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Mathlib;
using HonorCore.Set;
using GameLib;

namespace BattleSystem
{
    public static class BattleUtils
    {
        /// <summary>
        /// Tuning constants for the damage, dodge and crit formulas. The values here are used only
        /// until Awake replaces them with the config entry, so any calculation made before Awake
        /// uses these defaults.
        /// </summary>
        private static double Defence = 1000;
        private static double SkillDefence = 1000;
        /// <summary>
        /// Awaken is the base of a power. Each awaken level the attacking troop has over the
        /// defending troop multiplies normal-attack damage by it, so 1.5 and a lead of 2 levels
        /// give 2.25.
        /// </summary>
        private static double Awaken = 1.5;
        private static double Dodge = 1000;
        private static double Crit = 1000;
        /// <summary>
        /// Awake does not load this value. Its bits are tested against a target's effect marks in
        /// the damage overload of ApplyTroopArr, to decide whether a Magic caster's bonus applies.
        /// </summary>
        private static uint deBuffMask = 156;

        /// <summary>
        /// The dodge and crit rolls set these bits in briefMask, and ApplyDamageAction reads them
        /// back. They must stay distinct so that both outcomes can be recorded in one mask.
        /// </summary>
        private const uint DodgeMask = 1;
        private const uint CritMask = 2;
        /// <summary>
        /// ApplyShield looks at a target's shields only when its StatusMask contains every bit of
        /// this value.
        /// </summary>
        private const uint ShieldStateMask = 16384;
        /// <summary>
        /// This key is added to an action's processData dictionary after the first Hurt event.
        /// Later targets that receive the same dictionary therefore do not raise Hurt again.
        /// </summary>
        private const string HurtTriggerKey = "HurtTrigger";

        /// <summary>
        /// Copies five formula constants from the BattleConstConfig entry with key 1, and leaves
        /// deBuffMask as it is. The damage, dodge and crit methods read these static fields
        /// directly, so this has to run after config is loaded and before any of that math.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Awake()
        {
            var cfg = ConfigManager.Instance.GetConfigFromDic<BattleConstConfig>(1);
            Defence = cfg.Defence;
            SkillDefence = cfg.SkillDefence;
            Awaken = cfg.Awaken;
            Dodge = cfg.Dodge;
            Crit = cfg.Crit;
        }

        /// <summary>
        /// ORs the unsigned value of every argument into one mask. Flags 1 and 2 give 3, a repeated
        /// value changes nothing, and an empty call returns 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint CombineMask<T>(params T[] enums) where T : IConvertible
        {
            uint ret = 0;
            for (int i = 0; i < enums.Length; i++)
            {
                ret |= enums[i].ToUInt32(null);
            }

            return ret;
        }

        /// <summary>
        /// Heal is the sum of each listed attacker property times the factor at the same index,
        /// plus fixedHeal. That total is scaled by 1 + the attacker's HealFactor + the defender's
        /// AffectedHealFactor. Example: Attack 100 with factor 0.5 and fixedHeal 20 gives 70, and
        /// ratios of 0.2 and -0.1 give 1.1, so the heal is 77. affectFactor needs at least as many
        /// entries as affectProp. A negative ratio or sum would give a negative heal, so the result
        /// is floored at 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalculateHeal(BattleRole attacker, BattleRole defender, EAttackType atkType, ERoleProperty[] affectProp, double[] affectFactor, double fixedHeal)
        {
            var finalHeal = .0;
            for (var i = 0; i < affectProp.Length; i++)
            {
                finalHeal += attacker.Data[affectProp[i]] * affectFactor[i];
            }
            var ratio = 1 + attacker.Data[ERoleProperty.HealFactor] + defender.Data[ERoleProperty.AffectedHealFactor];
            return Math.Max((finalHeal + fixedHeal) * ratio, 0.0);
        }

        /// <summary>
        /// Uses the same weighted sum as CalculateHeal but applies no ratio, and floors the result
        /// at 1 instead of 0. A shield therefore always holds at least one point, even when every
        /// factor is zero. Example: Defense 200 with factor 0.3 plus fixedShield 40 gives 100.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalculateShield(BattleRole attacker, BattleRole defender, ERoleProperty[] affectProp, double[] affectFactor, double fixedShield)
        {
            double finalShield = 0;
            for (var i = 0; i < affectProp.Length; i++)
            {
                finalShield += attacker.Data[affectProp[i]] * affectFactor[i];
            }

            finalShield += fixedShield;
            return Math.Max(finalShield, 1.0);
        }

        /// <summary>
        /// atkType selects one of two formulas, and both are clamped so that at least 1 damage is
        /// returned even when the computed value is zero or negative. Normal attacks scale the
        /// attacker's Attack. Every other type starts from weighted sums of both sides' properties,
        /// and only the two skill types then apply skill defence and skill rate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalculateDamage(BattleRole attacker, BattleRole defender, EAttackType atkType,
            ERoleProperty[] attackerAffectProp, double[] attackerAffectFactor,
            ERoleProperty[] defenderAffectProp, double[] defenderAffectFactor,
            ERoleProperty[] skillRateProperties, double[] skillRateFactors,
            ERoleProperty[] skillReductionProperties, double[] skillReductionFactors,
            double fixedDamage, double effectIgnoreDef, double distance = .0)
        {
            double finalDamade = 0;
            switch (atkType)
            {
                case EAttackType.Attack:
                case EAttackType.AttackFar:
                {
                    // This is the defence left after the attacker's IgnoreDef and the effect's
                    // ignore share are removed. If those two add up to more than 1, the value
                    // turns negative and the ratio below rises above 1.
                    var reduction = defender.Data[ERoleProperty.Defense] * (1d - attacker.Data[ERoleProperty.IgnoreDef] - effectIgnoreDef);
                    var awakenFactor = attacker.IsTroop() && defender.IsTroop() ? Math.Pow(Awaken, attacker.awaken - defender.awaken) : 1d;
                    // A diminishing-returns curve. With Defence 1000, a reduction of 1000 gives 1
                    // - 1000/2000 = 0.5, 3000 gives 0.25, and -500 gives 1 + 500/1500 ≈ 1.33.
                    // Math.Abs keeps the denominator positive when the reduction is negative.
                    var defenceRatio = 1d - reduction / (Defence + Math.Abs(reduction));
                    // Floored at 0.001 so that a large PugongReduction cannot zero the damage or
                    // flip its sign.
                    var fightingRatio = Math.Max(1 + attacker.Data[ERoleProperty.PugongRate] -
                        defender.Data[ERoleProperty.PugongReduction], 0.001);
                    // This path reads only attackerAffectFactor[0] and ignores attackerAffectProp,
                    // so the factor array needs at least one entry for normal attacks. fixedDamage
                    // is added before the defence and fighting ratios, so those ratios reduce it
                    // too. Example: awaken factor 1, Attack 200, factor 1.5, troop add 1 and fixed
                    // 0 give 300. With defenceRatio 0.5 and fightingRatio 1.2, that becomes 180.
                    finalDamade = (awakenFactor * attacker.Data[ERoleProperty.Attack] *
                        attackerAffectFactor[0] * GetTroopAttackAdd(attacker, defender, distance) + fixedDamage) * defenceRatio * fightingRatio;
                    break;
                }
                default:
                {
                    double attackBase = 0;
                    // Both property lists are walked from the end, but the sums are the same in
                    // either order. Defender properties also add to the base, so a skill can scale
                    // with the target's own stats.
                    for (var atkIndex = attackerAffectProp.Length - 1; atkIndex > -1; atkIndex--)
                    {
                        attackBase += attacker.Data[attackerAffectProp[atkIndex]] * attackerAffectFactor[atkIndex];
                    }

                    for (var defIndex = defenderAffectProp.Length - 1; defIndex > -1; defIndex--)
                    {
                        attackBase += defender.Data[defenderAffectProp[defIndex]] * defenderAffectFactor[defIndex];
                    }

                    // Types other than the two skill types return the plain sum plus fixedDamage,
                    // with no defence, troop add or rate applied.
                    if (atkType != EAttackType.IntellectSkill && atkType != EAttackType.StrengthSkill)
                    {
                        finalDamade = attackBase + fixedDamage;
                        break;
                    }

                    // Unlike normal attacks, only the effect's ignore share reduces defence here,
                    // and the attacker's IgnoreDef plays no part. The curve has the same shape as
                    // the normal one but uses SkillDefence.
                    var skillDefence = defender.Data[ERoleProperty.Defense] * (1d - effectIgnoreDef);
                    var skillDefenceRatio = 1d - skillDefence / (SkillDefence + Math.Abs(skillDefence));

                    // Skill rate and skill reduction each start from a base property and add their
                    // own weighted lists. They then combine as 1 + rate - reduction, floored at
                    // 0.001, so a rate of 0.3 and a reduction of 0.1 give 1.2.
                    double skillRate = attacker.Data[ERoleProperty.SkillRate];
                    for (var rateIndex = skillRateProperties.Length - 1; rateIndex > -1; rateIndex--)
                    {
                        skillRate += attacker.Data[skillRateProperties[rateIndex]] * skillRateFactors[rateIndex];
                    }

                    double skillReduction = defender.Data[ERoleProperty.SkillReduction];
                    for (var reduIndex = skillReductionProperties.Length - 1; reduIndex > -1; reduIndex--)
                    {
                        skillReduction += defender.Data[skillReductionProperties[reduIndex]] * skillReductionFactors[reduIndex];
                    }

                    var skillRatio = Math.Max(1d + skillRate - skillReduction, 0.001);
                    finalDamade = (attackBase * GetTroopAttackAdd(attacker, defender, distance) + fixedDamage) * skillDefenceRatio * skillRatio;
                    break;
                }
            }

            return Math.Max(finalDamade, 1.0);
        }

        /// <summary>
        /// Range multiplier for Shooter attackers; every other arms type gets 1. Example: distance
        /// 3, AttackRange 6 and value0 0.4 give 3 / 6 × 0.4 + 1 = 1.2. attacker is cast directly to
        /// RoleObject, SceneObject and BattleRole, so it must be all three. When no distance is
        /// passed, defender must also be a SceneObject.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static double GetTroopAttackAdd(object attacker, object defender, double distance)
        {
            var irole = (RoleObject)attacker;
            if (irole.Data.armsType != SoldierType.Shooter)
            {
                return 1;
            }

            // A distance of 0 means the caller supplied none, so the distance is measured from the
            // two positions instead.
            if (distance == 0)
            {
                distance = ((SceneObject)attacker).position.Distance(((SceneObject)defender).position);
            }

            //  距离改正，射手攻击最小值为1
            return distance / irole.Data[ERoleProperty.AttackRange] * ((BattleRole)attacker).value0 + 1;
        }

        /// <summary>
        /// Sets HP to HP minus damage, clamped to [0, MaxHp]. Overkill therefore stops at 0, and a
        /// negative damage heals only up to MaxHp. Life steal is based on the HP actually removed,
        /// not on the damage value. Example: HP 50 hit for 80 loses 50, and Vampire 0.2 returns 10
        /// to the caster, capped at the caster's MaxHp. A null caster skips life steal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyDamage(BattleRole caster, BattleRole target, int damage, long sid)
        {
            var hpBefore = target.Data[ERoleProperty.Hp];
            target.Data.SetBaseProperty(ERoleProperty.Hp, MathEx.Clamp(hpBefore - damage, .0, target.Data[ERoleProperty.MaxHp]));
            if (caster != null && caster.Data[ERoleProperty.Vampire] > .0)
            {
                var vampireHp = (hpBefore - target.Data[ERoleProperty.Hp]) * caster.Data[ERoleProperty.Vampire];
                var earlyHp = caster.Data[ERoleProperty.Hp];
                caster.Data.SetBaseProperty(ERoleProperty.Hp, Math.Min(earlyHp + vampireHp, caster.Data[ERoleProperty.MaxHp]));
                // Measured after the cap, so a caster already at MaxHp gains nothing and no
                // RoleHealed event is sent.
                var healed = caster.Data[ERoleProperty.Hp] - earlyHp;
                if (healed > 0)
                {
                    caster.DispatchEvent(EBattleRoleEvent.RoleHealed, caster, null, (int)healed, false);
                }
            }
        }

        /// <summary>
        /// Runs the dodge roll first and the crit roll only when the hit lands. A dodged hit
        /// therefore returns 0 without drawing a crit random number. Each roll sets its own bit in
        /// briefMask.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CorrectionDamage(BattleRole attacker, BattleRole defender, double damage, ECritStatus critStatus, double critRate, int dodgeStatus, ref uint briefMask)
        {
            if (!CorrectionDamage_Dodge(attacker, defender, dodgeStatus, ref briefMask))
                return CorrectionDamage_Crit(attacker, defender, damage, critStatus, critRate, ref briefMask);
            else
                return 0;
        }

        /// <summary>
        /// Returns true only when the hit is dodged. No roll is made when dodgeStatus is nonzero,
        /// or when the defender's Dodge does not exceed the attacker's Hit. In those cases the hit
        /// is not dodged and no random number is consumed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CorrectionDamage_Dodge(BattleRole attacker, BattleRole defender, int dodgeStatus, ref uint briefMask)
        {
            if (dodgeStatus != 0 || !(defender.Data[ERoleProperty.Dodge] > attacker.Data[ERoleProperty.Hit]))
            {
                return false;
            }

            var dodgeChangeFactor = defender.Data[ERoleProperty.Dodge] - attacker.Data[ERoleProperty.Hit];
            // The chance grows with the gap but stays below 1. With a Dodge constant of 1000, a
            // gap of 500 gives 500/1500 ≈ 0.33 and a gap of 3000 gives 0.75.
            var dodgeByHit = dodgeChangeFactor / (Dodge + dodgeChangeFactor);

            double randValue = attacker.battle.Random.randomDouble();
            if (randValue <= dodgeByHit)
            {
                briefMask |= DodgeMask;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A random number is drawn on every call, even for CannotCrit or SureCrit, before the
        /// status is checked. SureCrit always crits. Otherwise the hit crits when the status is not
        /// CannotCrit and the draw is at most (Crit - Tenacity) / Crit constant; Crit 300 and
        /// Tenacity 100 with a constant of 1000 give a chance of 0.2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CorrectionDamage_Crit(BattleRole attacker, BattleRole defender, double damage, ECritStatus critStatus, double critRate, ref uint briefMask)
        {
            var finalDamage = damage;
            var rand = attacker.battle.Random.randomDouble();
            if ((critStatus == ECritStatus.CannotCrit || rand > (attacker.Data[ERoleProperty.Crit] - defender.Data[ERoleProperty.Tenacity]) / Crit )
                && critStatus != ECritStatus.SureCrit)
                return finalDamage;

            // The multiplier is 2 plus the skill's critRate and the attacker's CritRate, minus the
            // defender's CritRateDefence, floored at 0.5. Example: 2 + 0 + 0.5 - 0.3 = 2.2, so 100
            // damage becomes 220.
            finalDamage *= Math.Max(2 + critRate + attacker.Data[ERoleProperty.CritRate] - defender.Data[ERoleProperty.CritRateDefence], 0.5);
            briefMask |= CritMask;

            return finalDamage;
        }

        /// <summary>
        /// Variant with no defender, so Tenacity and CritRateDefence play no part. Because of
        /// short-circuiting, a random number is drawn only when the status is neither SureCrit nor
        /// CannotCrit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CorrectionDamage_Crit(BattleRole attacker, double damage, ECritStatus critStatus, double critRate, ref uint briefMask)
        {
            var finalDamage = damage;
            if (critStatus == ECritStatus.SureCrit || (critStatus != ECritStatus.CannotCrit && attacker.battle.Random.randomDouble() <= attacker.Data[ERoleProperty.Crit] / Crit))
            {
                finalDamage *= Math.Max(2 + critRate + attacker.Data[ERoleProperty.CritRate], 0.5);
                briefMask |= CritMask;
            }

            return finalDamage;
        }

        /// <summary>
        /// Runs the incoming damage through the target's shields in list order and returns what is
        /// left for HP. Zero damage, or a target without the shield status bits, returns the input
        /// unchanged without touching any shield.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ApplyShield(BattleRole target, double damage)
        {
            if (damage == 0)
            {
                return damage;
            }

            if ((target.StatusMask & ShieldStateMask) != ShieldStateMask)
            {
                return damage;
            }

            var shieldEffects = target.Shields();
            var shieldCount = shieldEffects.Size;
            for (var j = 0; j < shieldCount; j++)
            {
                // A shield with remaining charges uses one per hit. If its sumShield is 0, it is a
                // count-only shield that absorbs the entire hit, so 0 is returned. Otherwise the
                // charge is spent and the hit still goes on to the shield's RealShield.
                if (shieldEffects[j].RealCount > 0)
                {
                    shieldEffects[j].RealCount--;
                    if (shieldEffects[j].sumShield == 0)
                    {
                        return 0;
                    }
                }

                // A shield smaller than the damage is emptied, raises ShieldBreak and passes the
                // remaining damage on to the next shield.
                if (shieldEffects[j].RealShield < damage)
                {
                    damage -= shieldEffects[j].RealShield;
                    shieldEffects[j].RealShield = 0;
                    target.DispatchEvent(EBattleRoleEvent.ShieldBreak, target, shieldEffects[j]);
                    continue;
                }
                // The absorbed amount is truncated to int, so any fractional part is not taken
                // from the shield. Example: shields of 30 and 100 hit for 50.7. The first breaks
                // and leaves 20.7, the second drops to 80, and 0 is returned.
                shieldEffects[j].RealShield -= (int)damage;
                target.DispatchEvent(EBattleRoleEvent.ShieldConsume, target, shieldEffects[j]);
                return 0;
            }

            return damage;
        }


        /// <summary>
        /// Troop matchup bonus for damage. The ratio starts at 1 and each matching rule adds to it,
        /// but every rule tests a different caster arms type, so at most one applies. Example: an
        /// Attack caster with value0 0.3 against a Defense target turns 100 into 130. A Shooter
        /// with value1 15 on a normal attack turns 100 into 115.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ApplyTroopArr(BattleRole caster, BattleRole target, double damage, bool isNormalAttack)
        {
            double troopDmgRatio = 1;
            double fixedDmgBonus = 0;

            if (caster.Data.armsType == SoldierType.Attack && target.Data.armsType == SoldierType.Defense)
            {
                troopDmgRatio += caster.value0;
            }

            // The effect-mark check runs only for Magic casters, because the arms type test is
            // evaluated first.
            bool hasDeBuffMask = caster.Data.armsType == SoldierType.Magic && target.CheckEffectMark(deBuffMask);
            if (hasDeBuffMask && isNormalAttack)
            {
                troopDmgRatio += caster.value2;
            }

            if (caster.Data.armsType == SoldierType.Assault
                && (target.Data.armsType == SoldierType.Shooter || target.Data.armsType == SoldierType.Magic))
            {
                troopDmgRatio += caster.value0;
            }

            if (caster.Data.armsType == SoldierType.Shooter
                && isNormalAttack)
            {
                // The Shooter's value1 is added as a flat amount after the ratio, not subtracted.
                fixedDmgBonus += caster.value1;
            }

            return troopDmgRatio * damage + fixedDmgBonus;
        }

        /// <summary>
        /// Applies one change to a role that must be both a RoleObject and a BattleRole. Attack
        /// speed goes into the base property, and the attack behavior's timeScale is then
        /// recomputed as ReallyAttackSpeed / AttackSpeed so the running attack follows the new
        /// speed. A missing or null attack behavior skips that step. Attack goes into the buff
        /// factor, and any other property type is ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void phalanxPropertyChange(object role, ERoleProperty type, double addValue)
        {
            if (type == ERoleProperty.AttackSpeed)
            {
                ((RoleObject)role).Data.AddBaseProperty(ERoleProperty.AttackSpeed, addValue);
                if (((BattleRole)role).behaviors.ContainsKey(EBehaviorType.Attack) && ((BattleRole)role).behaviors[EBehaviorType.Attack] != null)
                {
                    ((BattleBehavior)((BattleRole)role).behaviors[EBehaviorType.Attack]).timeScale = ((RoleObject)role).Data[ERoleProperty.ReallyAttackSpeed] / ((RoleObject)role).Data[ERoleProperty.AttackSpeed];
                }
            }
            else if (type == ERoleProperty.Attack)
            {
                ((RoleObject)role).Data.AddBuffFactor(ERoleProperty.Attack, addValue);
            }
        }


        /// <summary>
        /// Bonus for Assault casters only; other arms types return 0. The result is the amount now
        /// in effect, so passing it back as addedValue on the next call keeps the bonus from being
        /// applied twice. Against a Shooter or Magic target, a nonzero addedValue is returned
        /// unchanged. Otherwise value1 is applied as attack speed, or value2 as attack if value1 is
        /// not positive.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ApplyTroopArr(BattleRole caster, BattleRole target, double addedValue) //触发 buff
        {
            if (caster.Data.armsType != SoldierType.Assault)
            {
                return 0;
            }

            double speedAdd = caster.value1;
            double attackAdd = caster.value2;

            if (target != null
                && (target.Data.armsType == SoldierType.Shooter || target.Data.armsType == SoldierType.Magic))
            {
                if (addedValue != 0)
                {
                    return addedValue;
                }
                if (speedAdd > 0)
                {
                    phalanxPropertyChange(caster, ERoleProperty.AttackSpeed, speedAdd);
                    return speedAdd;
                }
                if (attackAdd > 0)
                {
                    phalanxPropertyChange(caster, ERoleProperty.Attack, attackAdd);
                    return attackAdd;
                }
                return 0;
            }

            // Against any other target, or a null one, a nonzero addedValue is removed and 0 is
            // returned. Example: with value1 0.2, a first call against a Shooter with 0 adds 0.2
            // and returns 0.2. A later call against a Defense target with 0.2 subtracts 0.2 and
            // returns 0.
            if (addedValue == 0)
            {
                return 0;
            }
            // The removal picks its property from the caster's current value1 and value2, with the
            // same precedence used when applying. Those values must stay unchanged between the two
            // calls for the same property to be reduced.
            if (speedAdd > 0)
            {
                phalanxPropertyChange(caster, ERoleProperty.AttackSpeed, -1 * addedValue);
                return 0;
            }
            if (attackAdd > 0)
            {
                phalanxPropertyChange(caster, ERoleProperty.Attack, -1 * addedValue);
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Orders targets for one selection. Relation types numbered 300 to 399 are treated as
        /// troop relations. For those, a random selection with a nonzero maxHitPhalanxCount first
        /// drops random entries until that many remain. onlyMax is true when a single result is
        /// wanted: maxHitPhalanxCount 1 for troop relations, or maxCount 1 otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BattleTargetSort(BattleRole role, List<BattleRole> targets, ERoleRelationType relationType, ESortStyleType selectType, ESortOrderType sortType, ERoleProperty arrType, uint maxCount, uint maxHitPhalanxCount)
        {
            //可能会把所有阵型都选进去 或者只选的部分阵型，说白了 还是在处理附带阵型问题
            var isTroopType = ((int)relationType) >= 300 && ((int)relationType) <= 399;
            if (isTroopType && selectType == ESortStyleType.Random && maxHitPhalanxCount > 0)
            {
                while (targets.Count > maxHitPhalanxCount)
                {
                    targets.RemoveAt(role.battle.Random.randomValue(0, targets.Count - 1));
                }
            }

            var onlyMax = (isTroopType && maxHitPhalanxCount == 1) || (!isTroopType && maxCount == 1);
            BattleTargetSort(role, targets, selectType, sortType, arrType, onlyMax);

            if (isTroopType)
            {
                // The sorted order is copied out first because the list is cleared and refilled
                // below, with each chief followed by its troops.
                var cloned = new BattleRole[targets.Count];
                targets.CopyTo(cloned);
                targets.Clear();
                BattleRole target;
                //把所有主角和阵型放到了一起
                var count = 0;
                for (var i = 0; i < cloned.Length; i++)
                {
                    target = cloned[i];
                    // A dead chief is left out, but its living troops are still added, in reverse
                    // mTroops order.
                    if (!target.CheckDeath())
                    {
                        targets.Add(target);
                    }

                    if (target.Data.battleRoleType == EBattleRoleType.Chief)
                    {
                        for (var j = target.mTroops.Length - 1; j > -1; j--)
                        {
                            if (!target.mTroops[j].CheckDeath())
                            {
                                targets.Add(target.mTroops[j]);
                            }
                        }
                    }

                    // The cap counts entries of the sorted list, dead ones included, rather than
                    // roles added, and 0 means no cap. Example: cap 2 and a sorted list [A, B, C],
                    // where chief A has troops t1 and t2 and B is a troop, gives [A, t2, t1, B].
                    if (maxHitPhalanxCount <= 0)
                    {
                        continue;
                    }

                    if (++count >= maxHitPhalanxCount)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sorts targets in place by the chosen key, with Descending negating the ascending
        /// comparison. Any other sortType makes every pair compare equal, and a selectType with no
        /// case leaves the list as it is. onlyMax is passed to QuickSort unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BattleTargetSort(BattleRole role, List<BattleRole> targets, ESortStyleType selectType, ESortOrderType sortType, ERoleProperty arrType, bool onlyMax)//onlyMax 是多个站位里 让选择多个阵型
        {
            switch (selectType)
            {
                //阵型属性
                case ESortStyleType.PhalanxProperty:
                    {
                        // The key is the chief's formation value for arrType, taken from
                        // GetPhalanxArr.
                        targets.QuickSort((obj1, obj2) =>
                        {
                            var ret = 0;
                            // A pair that includes a non-chief is reported as equal, so only
                            // chiefs are ordered by formation property.
                            if (obj1.Data.battleRoleType != EBattleRoleType.Chief || obj2.Data.battleRoleType != EBattleRoleType.Chief)
                            {
                                return ret;
                            }
                            switch (sortType)
                            {
                                case ESortOrderType.Ascending:
                                {
                                    var phalanxArr = obj1.GetPhalanxArr(arrType, false);
                                    ret = phalanxArr.CompareTo(obj2.GetPhalanxArr(arrType, false));
                                    break;
                                }
                                case ESortOrderType.Descending:
                                {
                                    var phalanxArr = obj1.GetPhalanxArr(arrType, false);
                                    ret = phalanxArr.CompareTo(obj2.GetPhalanxArr(arrType, false));
                                    ret = -ret;
                                    break;
                                }
                            }

                            return ret;
                        }, onlyMax);
                        break;
                    }
                //上中下
                case ESortStyleType.PhalanxBackrow:
                    {
                        // The key is position.y, so Ascending puts the lowest y first.
                        targets.QuickSort((obj1, obj2) =>
                        {
                            var ret = 0;
                            switch (sortType)
                            {
                                case ESortOrderType.Ascending:
                                {
                                    ret = obj1.position.y.CompareTo(obj2.position.y);
                                    break;
                                }
                                case ESortOrderType.Descending:
                                {
                                    ret = obj1.position.y.CompareTo(obj2.position.y);
                                    ret = -ret;
                                    break;
                                }
                            }

                            return ret;
                        }, onlyMax);
                        break;
                    }
                //  阵型数量
                case ESortStyleType.PhalanxTroopsCount:
                {
                    // The key is troopLifeCount.
                    targets.QuickSort((obj1, obj2) =>
                    {
                        var ret = 0;
                        switch (sortType)
                        {
                            case ESortOrderType.Ascending:
                            {
                                ret = obj1.troopLifeCount.CompareTo(obj2.troopLifeCount);
                                break;
                            }
                            case ESortOrderType.Descending:
                            {
                                ret = obj1.troopLifeCount.CompareTo(obj2.troopLifeCount);
                                ret = -ret;
                                break;
                            }
                        }

                        return ret;
                    }, onlyMax);
                    break;
                }

                //随机
                case ESortStyleType.Random:
                {
                    // Shuffles with the battle's random source and ignores sortType.
                    targets.RamdomSort(role.battle.Random);
                    break;
                }
                //Hp
                case ESortStyleType.HP:
                {
                    // The key is the role's own current HP.
                    targets.QuickSort((obj1, obj2) =>
                    {
                        var ret = 0;
                        switch (sortType)
                        {
                            case ESortOrderType.Ascending:
                            {
                                var hp1 = obj1.Data[ERoleProperty.Hp];
                                var hp2 = obj2.Data[ERoleProperty.Hp];
                                ret = hp1.CompareTo(hp2);
                                break;
                            }
                            case ESortOrderType.Descending:
                            {
                                var hp1 = obj1.Data[ERoleProperty.Hp];
                                var hp2 = obj2.Data[ERoleProperty.Hp];
                                ret = hp1.CompareTo(hp2);
                                ret = -ret;
                                break;
                            }
                        }

                        return ret;
                    }, onlyMax);
                    break;
                }

                case ESortStyleType.PhalanxHP:
                {
                    // The key is GetPhalanxHp, the formation-wide counterpart of the HP key.
                    targets.QuickSort((obj1, obj2) =>
                    {
                        var ret = 0;
                        switch (sortType)
                        {
                            case ESortOrderType.Ascending:
                            {
                                var hp1 = obj1.GetPhalanxHp();
                                var hp2 = obj2.GetPhalanxHp();
                                ret = hp1.CompareTo(hp2);
                                break;
                            }
                            case ESortOrderType.Descending:
                            {
                                var hp1 = obj1.GetPhalanxHp();
                                var hp2 = obj2.GetPhalanxHp();
                                ret = hp1.CompareTo(hp2);
                                ret = -ret;
                                break;
                            }
                        }

                        return ret;
                    }, onlyMax);
                    break;
                }

                //HP%
                case ESortStyleType.HPPercent:
                {
                    // The key is HP / MaxHp, so in ascending order a role at 50 of 200 (0.25)
                    // sorts before one at 90 of 100 (0.9).
                    targets.QuickSort((obj1, obj2) =>
                    {
                        var ret = 0;
                        switch (sortType)
                        {
                            case ESortOrderType.Ascending:
                            {
                                var hp1 = obj1.Data[ERoleProperty.Hp] / obj1.Data[ERoleProperty.MaxHp];
                                var hp2 = obj2.Data[ERoleProperty.Hp] / obj2.Data[ERoleProperty.MaxHp];

                                ret = hp1.CompareTo(hp2);
                                break;
                            }
                            case ESortOrderType.Descending:
                            {
                                var hp1 = obj1.Data[ERoleProperty.Hp] / obj1.Data[ERoleProperty.MaxHp];
                                var hp2 = obj2.Data[ERoleProperty.Hp] / obj2.Data[ERoleProperty.MaxHp];
                                ret = hp1.CompareTo(hp2);
                                ret = -ret;
                                break;
                            }
                        }

                        return ret;
                    }, onlyMax);
                    break;
                }

                //阵型HP%
                case ESortStyleType.PhalanxHPPercent:
                {
                    // The same ratio, built from the phalanx HP getters.
                    targets.QuickSort((obj1, obj2) =>
                    {
                        var ret = 0;
                        switch (sortType)
                        {
                            case ESortOrderType.Ascending:
                            {
                                var hp1 = obj1.GetPhalanxHp() / obj1.GetMaxPhalanxHp();
                                var hp2 = obj2.GetPhalanxHp() / obj2.GetMaxPhalanxHp();

                                ret = hp1.CompareTo(hp2);
                                break;
                            }
                            case ESortOrderType.Descending:
                            {
                                var hp1 = obj1.GetPhalanxHp() / obj1.GetMaxPhalanxHp();
                                var hp2 = obj2.GetPhalanxHp() / obj2.GetMaxPhalanxHp();

                                ret = hp1.CompareTo(hp2);
                                ret = -ret;
                                break;
                            }
                        }

                        return ret;
                    }, onlyMax);
                    break;
                }

                //HP损失
                case ESortStyleType.HPCost:
                {
                    // The key is the HP lost, MaxHp - HP, so Descending puts the most wounded
                    // first.
                    targets.QuickSort((obj1, obj2) =>
                    {
                        var ret = 0;
                        switch (sortType)
                        {
                            case ESortOrderType.Ascending:
                            {
                                var hp1 = obj1.Data[ERoleProperty.MaxHp] - obj1.Data[ERoleProperty.Hp];
                                var hp2 = obj2.Data[ERoleProperty.MaxHp] - obj2.Data[ERoleProperty.Hp];
                                ret = hp1.CompareTo(hp2);
                                break;
                            }
                            case ESortOrderType.Descending:
                            {
                                var hp1 = obj1.Data[ERoleProperty.MaxHp] - obj1.Data[ERoleProperty.Hp];
                                var hp2 = obj2.Data[ERoleProperty.MaxHp] - obj2.Data[ERoleProperty.Hp];
                                ret = hp1.CompareTo(hp2);
                                ret = -ret;
                                break;
                            }
                        }

                        return ret;
                    }, onlyMax);
                    break;
                }

                case ESortStyleType.PhalanxHPCost:
                {
                    // Formation HP lost, GetMaxPhalanxHp minus GetPhalanxHp.
                    targets.QuickSort((obj1, obj2) =>
                    {
                        var ret = 0;
                        switch (sortType)
                        {
                            case ESortOrderType.Ascending:
                            {
                                var hp1 = obj1.GetMaxPhalanxHp() - obj1.GetPhalanxHp();
                                var hp2 = obj2.GetMaxPhalanxHp() - obj2.GetPhalanxHp();
                                ret = hp1.CompareTo(hp2);
                                break;
                            }
                            case ESortOrderType.Descending:
                            {
                                var hp1 = obj1.GetMaxPhalanxHp() - obj1.GetPhalanxHp();
                                var hp2 = obj2.GetMaxPhalanxHp() - obj2.GetPhalanxHp();
                                ret = hp1.CompareTo(hp2);
                                ret = -ret;
                                break;
                            }
                        }

                        return ret;
                    }, onlyMax);
                    break;
                }

                case ESortStyleType.Distance:
                {
                    // The key is the distance from the selecting role, so Ascending puts the
                    // nearest target first.
                    targets.QuickSort((a1, a2) =>
                    {
                        var ret = 0;
                        switch (sortType)
                        {
                            case ESortOrderType.Ascending:
                                {
                                    var d1 = a1.position.Distance(role.position);
                                    var d2 = a2.position.Distance(role.position);
                                    ret = d1.CompareTo(d2);
                                    break;
                                }
                            case ESortOrderType.Descending:
                                {
                                    var d1 = a1.position.Distance(role.position);
                                    var d2 = a2.position.Distance(role.position);
                                    ret = d1.CompareTo(d2);
                                    ret = -ret;
                                    break;
                                }
                        }
                        return ret;
                    }, onlyMax);
                    break;
                }
            }
        }

        /// <summary>
        /// Appends to buffer every enabled role in queryObjects that the filter accepts, keeping
        /// source order, and returns that same buffer. buffer is not cleared first, so any earlier
        /// contents stay ahead of the new matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<BattleRole> Query(BattleRole self, List<BattleRole> queryObjects, List<BattleRole> buffer, QueryFilterFun filter)
        {
            // The count and the current candidate are kept in static fields rather than locals.
            // Every call overwrites them, and only this loop reads them.
            _queryCount = queryObjects.Count;
            for (var i = 0; i < _queryCount; i++)
            {
                _queryCandidate = queryObjects[i];
                if (_queryCandidate.Enable && filter(self, _queryCandidate))
                {
                    buffer.Add(_queryCandidate);
                }
            }

            return buffer;
        }

        private static int _queryCount;
        private static BattleRole _queryCandidate;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BattleTargetFilter(BattleRole role, List<BattleRole> targets, uint posLimitMask)
        {
            // Removes targets whose position type has no bit in posLimitMask. A mask of 0 means
            // no limit and keeps them all.
            targets.RemoveAll(obj =>
            {
                if (posLimitMask != 0 && (posLimitMask & (uint) obj.Data.posType) == 0)
                {
                    return true;
                }

                return false;
            });
        }

        /// <summary>
        /// Applies the same position filter and adds a range test. A distanceSquared of 0 disables
        /// the range test; otherwise roles farther than its square root are removed. Comparing
        /// squared distances avoids a square root, so for a range of 5 pass 25.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BattleTargetFilter(BattleRole role, List<BattleRole> targets, double distanceSquared, uint posLimitMask)
        {
            targets.RemoveAll(obj =>
            {
                if (posLimitMask != 0 && (posLimitMask & (uint) obj.Data.posType) == 0)
                {
                    return true;
                }

                if (distanceSquared == 0)
                {
                    return false;
                }

                if (obj.position.DistanceSquared(role.position) > distanceSquared)
                {
                    return true;
                }

                return false;
            });
        }

        /// <summary>
        /// Reference equality decides Self. Otherwise, an equal Camp gives AlliesExceptSelf and
        /// anything else gives Enemy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ERoleRelationType CheckRelation(BattleRole source, BattleRole target)
        {
            if (source == target)
            {
                return ERoleRelationType.Self;
            }

            if (source.Camp == target.Camp)
            {
                return ERoleRelationType.AlliesExceptSelf;
            }

            return ERoleRelationType.Enemy;
        }

        /// <summary>
        /// Dispatches the events for one resolved hit, based on the flags in briefMask. A dodge
        /// sends only dodge events. Otherwise it sends damage, hit and crit events, then either
        /// kill events or the Defense troop's regeneration. The caster's Hurt event fires only once
        /// per processData dictionary, however many calls receive it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyDamageAction(BattleRole caster, BattleRole target, EAttackType attackType, int finalDamage, uint briefMask, Dictionary<string, object> processData, BattleBehavior behavior = null, double duration = .0)
        {
            if ((briefMask & DodgeMask) != 0)
            {
                target.DispatchEvent(EBattleRoleEvent.RoleDodge, target);
                // Only normal attacks and the two skill types get the extra dodge events; other
                // attack types raise just RoleDodge.
                if (attackType == EAttackType.Attack || attackType == EAttackType.AttackFar)
                {
                    target.DispatchEvent(EActionEvent.Dodge, target);
                    caster.DispatchEvent(EActionEvent.AtkBeDodge, target);
                }
                else if (attackType == EAttackType.IntellectSkill || attackType == EAttackType.StrengthSkill)
                {
                    target.DispatchEvent(EActionEvent.DodgeBySkill, target);
                    caster.DispatchEvent(EActionEvent.SkillBeDodge, target);
                }
            }
            else
            {
                var isCrit = (briefMask & CritMask) != 0;
                if (finalDamage > 0)
                {
                    // Reads the target's current HP, so WillDeath fires only if HP is already
                    // below 1 when this runs.
                    if (target.Data[ERoleProperty.Hp] < 1d)
                    {
                        target.DispatchEvent(EActionEvent.WillDeath, target);
                    }
                    target.DispatchEvent(EBattleRoleEvent.RoleDamaged, target, finalDamage, isCrit, caster, attackType);
                    if (!processData.ContainsKey(HurtTriggerKey))
                    {
                        caster.DispatchEvent(EActionEvent.Hurt, target, caster, finalDamage, attackType);
                        processData.Add(HurtTriggerKey, 0);
                    }
                    target.DispatchEvent(EActionEvent.BeHurt, target, caster, finalDamage, attackType);
                    if (behavior != null)
                    {
                        // BeHurtByStrategy goes to the scene, and only when a behavior is passed
                        // and the caster is of Loong type.
                        if (caster.Data.battleRoleType == EBattleRoleType.Loong)
                        {
                            target.Scene.DispatchEvent(EActionEvent.BeHurtByStrategy, behavior, caster, finalDamage);
                        }
                    }
                }

                // Hit and crit events fire even when finalDamage is 0, such as when a shield
                // absorbed the whole hit.
                if (attackType == EAttackType.Attack || attackType == EAttackType.AttackFar)
                {
                    target.DispatchEvent(EActionEvent.BeHit, target, caster, finalDamage);
                    caster.DispatchEvent(EActionEvent.AtkBeHit, target, caster, finalDamage);
                    if (isCrit)
                    {
                        target.DispatchEvent(EActionEvent.BeCrit, target, caster, finalDamage);
                        caster.DispatchEvent(EActionEvent.AtkBeCrit, target, caster, finalDamage);
                    }
                }
                else if (attackType == EAttackType.IntellectSkill || attackType == EAttackType.StrengthSkill)
                {
                    // Skill hit and crit events are sent only when duration is 0. A nonzero
                    // duration still dispatches the damage events above.
                    if (duration == .0d)
                    {
                        target.DispatchEvent(EActionEvent.BeHitBySkill, target, caster, finalDamage);
                        caster.DispatchEvent(EActionEvent.SkillBeHit, target, caster, finalDamage);
                        if (isCrit)
                        {
                            target.DispatchEvent(EActionEvent.BeCritBySkill, target, caster, finalDamage);
                            caster.DispatchEvent(EActionEvent.SkillBeCrit, target, caster, finalDamage);
                        }
                    }
                }

                // The kill events fire for chiefs and troops alike. TeamTroopDead requires
                // a chiefRole on every troop.
                if (target.CheckWillDeath())
                {
                    if (target.Data.battleRoleType == EBattleRoleType.Chief)
                    {
                        caster.DispatchEvent(EActionEvent.KillChief, target, caster);
                    }
                    caster.DispatchEvent(EActionEvent.Kill, target, caster);
                    target.DispatchEvent(EActionEvent.BeKilled, target, caster);
                    if (target.Data.battleRoleType == EBattleRoleType.Troop)
                    {
                        target.chiefRole.DispatchEvent(EActionEvent.TeamTroopDead, target, caster);
                    }
                    if (attackType == EAttackType.Attack || attackType == EAttackType.AttackFar)
                    {
                        target.DispatchEvent(EActionEvent.BeKilledByAtk, target, caster);
                        caster.DispatchEvent(EActionEvent.AtkBeKill, target, caster);
                    }
                    else if (attackType == EAttackType.IntellectSkill || attackType == EAttackType.StrengthSkill)
                    {
                        target.DispatchEvent(EActionEvent.BeKilledBySkill, target, caster);
                        caster.DispatchEvent(EActionEvent.SkillBeKill, target, caster);
                    }
                }
                else
                {
                    // A Defense troop that survives a non-dodged hit regains value1 HP, capped at
                    // MaxHp. Example: HP 90 of 100 with value1 20 ends at 100 and reports 10
                    // healed.
                    if (target.Data.armsType == SoldierType.Defense)
                    {
                        var health = target.value1;
                        if (health > 0)
                        {
                            var preHp = target.Data[ERoleProperty.Hp];
                            target.Data.SetBaseProperty(ERoleProperty.Hp, Math.Min(target.Data[ERoleProperty.Hp] + health, target.Data[ERoleProperty.MaxHp]));
                            // The new HP minus preHp is the amount actually healed, which is
                            // reported with the event.
                            target.DispatchEvent(EBattleRoleEvent.RoleHealed, target, null, (int)(target.Data[ERoleProperty.Hp] - preHp), false);
                        }
                    }
                }
            }
        }

        #region 查询函数

        /// <summary>
        /// Accepts any living role. Unlike the other filters, it does not check the relation to
        /// self.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool QueryFuncAllies(BattleRole self, BattleRole obj)
        {
            return !obj.CheckDeath();
        }

        /// <summary>
        /// The phalanx variants use CheckPhalanxDeath instead of CheckDeath and otherwise match the
        /// plain filters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool PhalanxQueryFuncAllies(BattleRole self, BattleRole obj)
        {
            return !obj.CheckPhalanxDeath();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool QueryFuncAlliesExceptSelf(BattleRole self, BattleRole obj)
        {
            return !obj.CheckDeath() && CheckRelation(self, obj) == ERoleRelationType.AlliesExceptSelf;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool PhalanxQueryFuncAlliesExceptSelf(BattleRole self, BattleRole obj)
        {
            return !obj.CheckPhalanxDeath() && CheckRelation(self, obj) == ERoleRelationType.AlliesExceptSelf;
        }

        /// <summary>
        /// Accepts living roles of any camp, except the querying role itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool QueryFuncAllExceptSelf(BattleRole self, BattleRole obj)
        {
            return !obj.CheckDeath() && CheckRelation(self, obj) != ERoleRelationType.Self;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool PhalanxQueryFuncAllExceptSelf(BattleRole self, BattleRole obj)
        {
            return !obj.CheckPhalanxDeath() && CheckRelation(self, obj) != ERoleRelationType.Self;
        }

        /// <summary>
        /// Filter signature used by Query: self is the querying role, obj is the candidate, and
        /// returning true keeps the candidate.
        /// </summary>
        public delegate bool QueryFilterFun(BattleRole self, BattleRole obj);

        #endregion
    }
}
