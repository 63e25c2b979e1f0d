/*
 * Adds a configured bonus to damageFactor on hits the holder sends, or, with isForSelf, on hits it
 * receives. Common attacks and damage effects are handled by parallel handlers, subscribed in
 * OnStart and removed in OnEnd. Each handler adds the bonus at most once per hit. An even race
 * mask makes the race test decide alone. Otherwise the target's status is tested, needing all bits
 * with isCombine and any bit without it, and an empty status mark always gives the bonus.
 */
using System;
using HonorCore.Enent;

namespace BattleSystem
{
    public class CheckStatusDamageEffect : BattleEffect
    {
        /// <summary>
        /// Bitmask combined from the config's CheckStatus and tested against target.StatusMask.
        /// </summary>
        public UInt32 checkStatusMark;
        public bool isCombine;
        /// <summary>
        /// Added to the hit's factor, not multiplied: a hit at 1.0 with 0.2 becomes 1.2.
        /// </summary>
        public double damageFactor;
        public bool isForSelf;
        public bool raceJudge;
        public UInt32 raceMask;

        public CheckStatusDamageEffect(long id) : base(id)
        {
        }

        public CheckStatusDamageEffect()
        {
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var data = (CheckStatusDamageEffectConfig)args[0];
            checkStatusMark = BattleUtils.CombineMask(data.CheckStatus);
            isCombine = data.IsCombine;
            damageFactor = data.DamageFactor;
            isForSelf = data.IsForSelf;
            raceMask = BattleUtils.CombineMask(data.raceType);
            // An even mask turns on race mode, which replaces the status checks; for example, mask
            // 6 uses race mode and mask 5 uses status mode.
            raceJudge = raceMask % 2 == 0;
        }


        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            target.AddEvent(isForSelf ? ERoleEvent.BeCommonAttack : ERoleEvent.CommonAttack, OnCommonAttack);
            target.AddEvent(isForSelf ? ERoleEvent.BeSendEffect : ERoleEvent.SendEffect, OnEffect);
        }

        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            target.RemoveEvent(isForSelf ? ERoleEvent.BeCommonAttack : ERoleEvent.CommonAttack, OnCommonAttack);
            target.RemoveEvent(isForSelf ? ERoleEvent.BeSendEffect : ERoleEvent.SendEffect, OnEffect);
        }


        private void OnEffect(params object[] args)
        {
            var target = (BattleRole)args[0];
            var effect = (Effect)args[1];
            if (!(effect is DamageEffect))
                return;

            var hit = (DamageEffect)effect;

            if (raceJudge)
            {
                // In the effect path the race comes from the caster, with a DummyRole replaced by
                // its RootCaster.
                var caster = effect.Caster;
                if (caster is DummyRole)
                {
                    caster = ((DummyRole)caster).RootCaster;
                }
                if ((raceMask & (uint)caster.Data.raceType) == 0)
                {
                    return;
                }
                hit.damageFactor += damageFactor;
                return;
            }

            // isCombine needs every bit: mark 0b110 against status 0b010 fails here but would pass
            // the any-bit test.
            if (isCombine)
            {
                if ((target.StatusMask & checkStatusMark) == checkStatusMark)
                {
                    hit.damageFactor += damageFactor;
                    return;
                }
            }
            else if ((target.StatusMask & checkStatusMark) != 0)
            {
                hit.damageFactor += damageFactor;
                return;
            }

            // With an empty mark the any-bit test can never pass, so this gives the bonus
            // unconditionally.
            if (checkStatusMark == 0)
            {
                hit.damageFactor += damageFactor;
            }
        }

        private void OnCommonAttack(params object[] args)
        {
            var hit = (CommonAttackSkill)args[0];
            var target = (BattleRole)args[1];

            if (raceJudge)
            {
                // In the common-attack path the race is read from the role passed as args[1], not
                // from a caster.
                if ((raceMask & (uint)target.Data.raceType) == 0)
                {
                    return;
                }
                hit.damageFactor += damageFactor;
                return;
            }

            if (isCombine)
            {
                if ((target.StatusMask & checkStatusMark) == checkStatusMark)
                {
                    hit.damageFactor += damageFactor;
                    return;
                }
            }
            else if ((target.StatusMask & checkStatusMark) != 0)
            {
                hit.damageFactor += damageFactor;
                return;
            }

            if (checkStatusMark == 0)
            {
                hit.damageFactor += damageFactor;
            }
        }
    }
}
