/*
 * Applies one of two configured effect groups to a target, depending on a single probability check
 * made when the effect starts. SetData turns the config's entries into reflection data. OnStart
 * then creates either the working group or the lose group, initializes each effect with the caster
 * and process data, and attaches it to the target.
 */
using HonorCore.Ref;
using System.Collections.Generic;
using UnityEngine;

namespace BattleSystem
{
    public class CheckProbabilityEffect : BattleEffect
    {
        public List<ReflectionData<Effect>> workingEffects = new List<ReflectionData<Effect>>();
        public List<ReflectionData<Effect>> loseEffects = new List<ReflectionData<Effect>>();
        /// <summary>
        /// Appends rather than replaces, so each call adds the config's entries after any already
        /// held.
        /// </summary>
        public override void SetData(params object[] args)
        {
            base.SetData(args);
            CheckProbabilityEffectConfig effectConfig = (CheckProbabilityEffectConfig)args[0];
            for (int i = 0; i < effectConfig.WorkingEffects.Length; i++)
            {
                workingEffects.Add(effectConfig.WorkingEffects[i].GetObject());
            }
            for (int i = 0; i < effectConfig.LoseEffects.Length; i++)
            {
                loseEffects.Add(effectConfig.LoseEffects[i].GetObject());
            }
        }
        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            // A failed check applies only the lose group, and the early return keeps the working
            // group from also being added.
            if (!CheckProbability(target))
            {
                for(int i=0;i<loseEffects.Count;i++)
                {
                    Effect effect = Effect.CreateEffect<Effect>(loseEffects[i], behavior);
                    effect.Init(Caster, ProcessData);
                    target.AddEffects(effect);
                }
                return;
            }
            for(int i=0;i<workingEffects.Count;i++)
            {
                Effect effect = Effect.CreateEffect<Effect>(workingEffects[i], behavior);
                effect.Init(Caster, ProcessData);
                target.AddEffects(effect);
            }
        }
    }
}
