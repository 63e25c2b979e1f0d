/*
 * Cancels damage of the configured attack types, either on hits the holder receives or on hits it
 * sends. OnStart subscribes one handler for common attacks and one for effects, and OnEnd removes
 * the same pair. On each matching hit the effect rolls against _problity; on success it sets
 * damageFactor to 0 and dispatches RoleTotalAvoidence. A positive InmunityTime caps how many
 * avoidances succeed, and the effect clears itself once that count is used up. SetData has to run
 * before OnStart, because OnStart reads _isForSelf to pick the events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HonorCore.Enent;

namespace BattleSystem
{
    public class AttackInmunityEffect : BattleEffect
    {
        /// <summary>
        /// Config id passed to ClearEffect, so the holder drops this effect once the avoidance
        /// counter reaches zero.
        /// </summary>
        private long _configSid;
        /// <summary>
        /// True listens to the Be* events for hits the holder receives; false listens to the events
        /// for hits it sends.
        /// </summary>
        private bool _isForSelf;
        private List<EAttackType> _attackType;
        /// <summary>
        /// A positive value switches the handlers into limited mode; zero or less gives unlimited
        /// rolls.
        /// </summary>
        private double _igonreMaxTime;
        private double _igonreRemainTime;
        /// <summary>
        /// Compared with randomDouble(); exactly 1 skips the draw, so the battle random sequence is
        /// not advanced.
        /// </summary>
        private double _problity;
        public AttackInmunityEffect(long id) : base(id)
        {
        }

        public AttackInmunityEffect()
        {
        }

        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            target.AddEvent(_isForSelf ? ERoleEvent.BeSendEffect : ERoleEvent.SendEffect, OnEffect);
            target.AddEvent(_isForSelf ? ERoleEvent.BeCommonAttack: ERoleEvent.CommonAttack, OnCommonAttack);
        }

        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            // These events must match the ones OnStart chose; _isForSelf is only set in SetData,
            // so the pair stays the same.
            target.RemoveEvent(_isForSelf ? ERoleEvent.BeSendEffect : ERoleEvent.SendEffect, OnEffect);
            target.RemoveEvent(_isForSelf ? ERoleEvent.BeCommonAttack : ERoleEvent.CommonAttack, OnCommonAttack);
        }

        private void OnCommonAttack(params object[] args)
        {
            // The event passes the attack skill first and the role second.
            var damage = (CommonAttackSkill)args[0];
            var target = (BattleRole)args[1];

            var checkAttackType = _attackType.Contains(damage.DamageConfig.AttackType);
            if (!checkAttackType)
                return;

            // Limited mode: with InmunityTime 2, the second successful avoidance drops the counter
            // to 0 and clears the effect; failed rolls use up nothing.
            if (_igonreMaxTime > 0 )
            {
                if (_igonreRemainTime <= 0)
                    return;
                var checkTimeProbility = _problity == 1 || target.battle.Random.randomDouble() < _problity;
                if (!checkTimeProbility)
                    return;
                _igonreRemainTime--;
                damage.damageFactor = 0;
                target.DispatchEvent(EBattleRoleEvent.RoleTotalAvoidence, target, this);
                if (_igonreRemainTime <= 0)
                    target.ClearEffect(_configSid);
                return;
            }

            // Unlimited mode: every matching hit rolls independently, and the effect is never
            // cleared from here.
            var checkProbility = _problity == 1 || target.battle.Random.randomDouble() < _problity;
            if (checkProbility)
            {
                damage.damageFactor = 0;
                target.DispatchEvent(EBattleRoleEvent.RoleTotalAvoidence, target, this);
            }
        }


        private void OnEffect(params object[] args)
        {
            var target = (BattleRole)args[0];
            var effect = (Effect)args[1];
            // Other effects pass through untouched; only DamageEffect carries an attack type and a
            // factor.
            if (!(effect is DamageEffect))
                return;

            var damage = (DamageEffect)effect;

            var checkAttackType = _attackType.Contains(damage.attackType);
            if (!checkAttackType)
                return;

            // Same limited and unlimited logic as OnCommonAttack, applied to damage effects
            // instead.
            if (_igonreMaxTime > 0)
            {
                if (_igonreRemainTime <= 0)
                    return;
                var checkTimeProbility = _problity == 1 || target.battle.Random.randomDouble() < _problity;
                if (!checkTimeProbility)
                    return;
                _igonreRemainTime--;
                damage.damageFactor = 0;
                target.DispatchEvent(EBattleRoleEvent.RoleTotalAvoidence, target, this);
                if (_igonreRemainTime <= 0)
                    target.ClearEffect(_configSid);
                return;
            }

            var checkProbility = _problity == 1 || target.battle.Random.randomDouble() < _problity;
            if (checkProbility)
            {
                damage.damageFactor = 0;
                target.DispatchEvent(EBattleRoleEvent.RoleTotalAvoidence, target, this);
            }
        }


        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var data = (AttackInmunityEffectConfig)args[0];
            _configSid = data.id;
            _isForSelf = data.IsForSelf;
            _attackType = data.AttackType;
            _igonreMaxTime = data.InmunityTime;
            // The counter starts full each time SetData runs.
            _igonreRemainTime = data.InmunityTime;
            _problity = data.Probility;
        }
    }
}
