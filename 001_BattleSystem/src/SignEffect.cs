/*
 * Turns configured effect templates into live effects each time one of the chosen action events
 * fires on the role this effect is attached to. SetData reads the templates and trigger events.
 * OnStart and OnEnd add and remove OnEffect for each trigger. Caster-side effects are recorded per
 * caster, and that caster gets one ChangeTarget listener that flags those effects with isDisperse
 * and clears the caster's records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HonorCore.Enent;
using HonorCore.Ref;
using UnityEngine;

namespace BattleSystem
{
    public class SignEffect : BattleEffect
    {
        /// <summary>
        /// Templates resolved once in SetData; each trigger builds new Effects from them through
        /// Effect.CreateEffect.
        /// </summary>
        private List<ReflectionData<Effect>> targetEffects = 
            new List<ReflectionData<Effect>>();

        private List<ReflectionData<Effect>> casterEffects =
            new List<ReflectionData<Effect>>();
        private EActionEvent[] triggerConditions;
        
        /// <summary>
        /// Casters that already have OnChangeTarget registered, so repeated triggers add the
        /// listener only once.
        /// </summary>
        private HashSet<BattleRole> addEvents = new HashSet<BattleRole>();

        /// <summary>
        /// Caster-side effects created by OnEffect, grouped by caster, so they can be flagged when
        /// that caster changes target.
        /// </summary>
        private Dictionary<BattleRole, List<Effect>> addEffects = 
            new Dictionary<BattleRole, List<Effect>>();
        public override void SetData(params object[] args)
        {
            base.SetData(args);
            // args[0] must be a SignEffectConfig; a null effect list leaves the matching list
            // empty.
            SignEffectConfig effectConfig = (SignEffectConfig)args[0];
            if (effectConfig.TargetEffects != null) 
                for (int i = 0; i < effectConfig.TargetEffects.Length; i++)
                    targetEffects.Add(effectConfig.TargetEffects[i].GetObject());

            if(effectConfig.CasterEffects != null)
                for (int i = 0; i < effectConfig.CasterEffects.Length; i++)
                    casterEffects.Add(effectConfig.CasterEffects[i].GetObject());

            triggerConditions = effectConfig.triggerConditions;
        }
        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            // The listener set is looked up through BattleAPI by target and event, and OnEnd must
            // look it up the same way to remove the same handler.
            for (int i = 0; i < triggerConditions.Length; i++)
                BattleAPI.GetEventListeners(target,triggerConditions[i])
                .AddEvent(triggerConditions[i],OnEffect);
            
        }
        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            for (int i = 0; i < triggerConditions.Length; i++)
                BattleAPI.GetEventListeners(target,triggerConditions[i])
               .RemoveEvent(triggerConditions[i],OnEffect);      
        }

        private void OnEffect(params object[] args)
        {
            //施加目标
            BattleRole target = (BattleRole) args[0];
            //发起方
            BattleRole caster = (BattleRole) args[1];
            Effect newTarEffect;
            Effect newCasterEffect;
            
            // A failed check creates nothing for either side.
            if (!CheckProbability(target))
                return;
            for (int i = 0; i < targetEffects.Count; i++)
            {
                newTarEffect = Effect.CreateEffect<Effect>(targetEffects[i], behavior);
                newTarEffect.Init(caster,ProcessData);
                target.AddEffects(newTarEffect);
            }
            for (int i = 0; i < casterEffects.Count; i++)
            {
                newCasterEffect = Effect.CreateEffect<Effect>(casterEffects[i], behavior);
                newCasterEffect.Init(caster,ProcessData);
                caster.AddEffects(newCasterEffect);
                // Only caster-side effects are tracked; target-side ones are not recorded here.
                AddToDic(caster,newCasterEffect);
            }
        }

        private void AddToDic(BattleRole role ,Effect effect)
        {
            if (addEffects.ContainsKey(role))
                addEffects[role].Add(effect);
            else
            {
               addEffects.Add(role, new List<Effect>());
               addEffects[role].Add(effect);
            }
            AddEvent(role);
        }

        private void AddEvent(BattleRole  attacker)
        {
            if(!addEvents.Contains(attacker))
            {
                addEvents.Add(attacker);
                attacker.AddEvent(EBattleRoleEvent.ChangeTarget,OnChangeTarget,true);
            }
        }
        
        private void OnChangeTarget(params object[] args)
        {
            BattleRole caster = (BattleRole) args[0];
            BattleRole newTarget = (BattleRole) args[1];

            // Every effect given to this caster is flagged, then the caster is dropped from both
            // records, so its next trigger registers the listener again.
            if (addEffects.ContainsKey(caster))
            {
                for (int i = 0; i < addEffects[caster].Count; i++)
                    addEffects[caster][i].isDisperse = true;
                addEffects.Remove(caster);
            }
            if(addEvents.Contains(caster))
            {
                addEvents.Remove(caster);
            }
        }
    }
}
