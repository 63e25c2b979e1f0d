/*
 * Tests a status mask on either the target or the caster, then rolls separate chances to apply
 * effect groups to the target and to the caster depending on the outcome. OnStart records the
 * outcome in _isActive and adds the chosen groups. The created instances are kept in
 * _enemyactiveEffects and _casteractiveEffects so they can be dispersed later. With isUpdate set,
 * OnTrigger re-tests on every trigger and swaps groups when the outcome flips. OnEnd disperses
 * whatever is held if isDisposeOnEnd is set.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Security.Cryptography;
using HonorCore.Ref;
using UnityEngine;

namespace BattleSystem
{
    public class CheckStatusEffect : BattleEffect
    {

        /// <summary>
        /// Chance of applying workingEffects to the target when the status test passes; Per2 is the
        /// target chance when it fails and Per4 the caster chance when it fails.
        /// </summary>
        double Per1;
        public List<ReflectionData<Effect>> workingEffects = new List<ReflectionData<Effect>>();
        double Per2;
        public List<ReflectionData<Effect>> loseEffects = new List<ReflectionData<Effect>>();
        //Per3 施法者触发概率
        double Per3;
        public List<ReflectionData<Effect>> casterworkingEffects = new List<ReflectionData<Effect>>();
        double Per4;
        public List<ReflectionData<Effect>> casterloseEffects = new List<ReflectionData<Effect>>();
        /// <summary>
        /// Bitmask combined from the configured statuses and read by CheckStatusMask according to
        /// isCombine.
        /// </summary>
        public uint workingStatusMark;
        public bool isCombine;
        //是否需要持续检测，或者是永久持有
        public bool isUpdate;
        //是否直接结束
        public bool isDisposeOnEnd;
        List<Effect> _enemyactiveEffects = new List<Effect>();
        List<Effect> _casteractiveEffects = new List<Effect>();
        bool _isActive;

        /// <summary>
        /// When true, the status test reads Caster instead of the passed target, but the groups
        /// still go to the target and the caster as usual.
        /// </summary>
        bool isCheckCatser = false;
        public override void SetData(params object[] args)
        {
            base.SetData(args);
            CheckStatusEffectConfig effectConfig = (CheckStatusEffectConfig)args[0];
            for (int i = 0; i < effectConfig.WorkingEffects.Length; i++)
            {
                workingEffects.Add(effectConfig.WorkingEffects[i].GetObject());
            }
            Per1 = effectConfig.Per1;
            for (int i = 0; i < effectConfig.LoseEffects.Length; i++)
            {
                loseEffects.Add(effectConfig.LoseEffects[i].GetObject());
            }
            Per2 = effectConfig.Per2;
            for (int i = 0; i < effectConfig.casterLoseEffects.Length; i++)
            {
                casterloseEffects.Add(effectConfig.casterLoseEffects[i].GetObject());
            }
            for (int j = 0; j < effectConfig.casterWorkingEffects.Length; j++)
            {
                casterworkingEffects.Add(effectConfig.casterWorkingEffects[j].GetObject());
            }
            Per3 = effectConfig.Per3;
            Per4 = effectConfig.Per4;
            workingStatusMark = BattleUtils.CombineMask(effectConfig.WorkingStatuses);
            isCombine = effectConfig.IsCombine;
            isUpdate = effectConfig.isUpdate;
            isDisposeOnEnd = effectConfig.isDisposeOnEnd;
            isCheckCatser = effectConfig.isSelf;
        }

        /// <summary>
        /// A dead or null role never passes. With isCombine every marked bit must be present;
        /// otherwise one shared bit is enough. An empty mark passes in either mode. Example: mark
        /// 0b0110 with status 0b0100 fails when combined but passes otherwise.
        /// </summary>
        bool CheckStatusMask(BattleRole target)
        {
            if (target == null || target.CheckDeath())
            {
                return false;
            }
            if (isCombine)
            {
                return (target.StatusMask & workingStatusMark) == workingStatusMark;
            }
            else
            {
                return (target.StatusMask & workingStatusMark) != 0 || workingStatusMark == 0;
            }
            
        }

        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            _isActive = CheckStatusMask(isCheckCatser ? Caster : target);
            addEffects(target, _isActive);
        }

        void addEffects(BattleRole target, bool isActive)
        {
            if (isActive)
            {
                // A chance of exactly 1 skips the draw, so a certain roll takes no value from the
                // battle's random stream. Otherwise the group applies when the draw is below the
                // chance, e.g. Per1 0.3 with a draw of 0.25 applies. The target and caster rolls
                // are independent.
                if (Per1 == 1 || self.battle.Random.randomDouble() < Per1)
                {
                    AddEffect(workingEffects, target, ref _enemyactiveEffects);
                }
                if (Per3 == 1 || self.battle.Random.randomDouble() < Per3)
                {
                    AddEffect(casterworkingEffects, Caster, ref _casteractiveEffects);
                }
            }
            else
            {
                if (Per2 == 1 || self.battle.Random.randomDouble() < Per2)
                {
                    AddEffect(loseEffects, target, ref _enemyactiveEffects);
                }
                if (Per4 == 1 || self.battle.Random.randomDouble() < Per4)
                {
                    AddEffect(casterloseEffects, Caster, ref _casteractiveEffects);
                }
            }

        }

        /// <summary>
        /// The list is passed by ref but only appended to; every created instance is recorded so
        /// ClearEffect can later disperse it.
        /// </summary>
        void AddEffect(List<ReflectionData<Effect>> effects, BattleRole role, ref List<Effect> list)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                Effect effect = Effect.CreateEffect<Effect>(effects[i],behavior);
                effect.Init(Caster, ProcessData);
                role.AddEffects(effect);
                list.Add(effect);
            }
        }
        void ClearEffect(ref List<Effect> list)
        {
            for(int i=0;i<list.Count;i++)
            {
                // Each instance is flagged for dispersal, and the list is then emptied so the next
                // addEffects call starts from nothing.
                list[i].isDisperse = true;
            }
            list.Clear();
        }

        public override bool OnTrigger(BattleRole target)
        {
            if (isUpdate)
            {
                bool newcheck = CheckStatusMask(isCheckCatser ? Caster : target);

                // Re-applies only when the outcome changes, so effects are not stacked on every
                // tick. OnStart records the initial outcome in _isActive, so the effects it added
                // are kept until the outcome actually flips.
                if (newcheck != _isActive)
                {
                    _isActive = newcheck;
                    ClearEffect(ref _enemyactiveEffects);
                    ClearEffect(ref _casteractiveEffects);
                    addEffects(target, _isActive);
                }
            }
            return base.OnTrigger(target);
        }


        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            // Without isDisposeOnEnd, the applied effects stay on their roles after this effect
            // ends.
            if(isDisposeOnEnd)
            {
                ClearEffect(ref _enemyactiveEffects);
                ClearEffect(ref _casteractiveEffects);
            }
        }

    }
}
