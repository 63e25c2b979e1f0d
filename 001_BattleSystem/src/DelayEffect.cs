/*
 * Waits a configured time and then applies a stored list of effects to the target. OnStart sets
 * duration to the delay, and OnTrigger keeps the effect alive while duration is nonzero. OnEnd
 * creates each stored effect with the caster and process data and adds it to the target.
 */
using HonorCore.Mathlib;
using HonorCore.Ref;
using System.Collections.Generic;

namespace BattleSystem
{
    public class DelayEffect : BattleEffect
    {
        //延时时间
        public double delayTime;
        public List<ReflectionData<Effect>> effects = new List<ReflectionData<Effect>>();

        public DelayEffect(long id) : base(id)
        {

        }
        public DelayEffect()
        {

        }
        public override void SetData(params object[] args)
        {
            base.SetData(args);
            DelayEffectConfig effectConfig = (DelayEffectConfig)args[0];
            List<ReflectionData<Effect>> reflectionDatas = new List<ReflectionData<Effect>>();
            for (int i = 0; i < effectConfig.DelayEffects.Count; i++)
            {
                reflectionDatas.Add(effectConfig.DelayEffects[i].GetObject());
            }
            // Appends, so repeated SetData calls build up the list of effects.
            effects.AddRange(reflectionDatas);
            delayTime = effectConfig.Delaytime;
        }
        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            // Assigned after base.OnStart, so the configured delay is the duration in force from
            // this point on.
            duration = delayTime;
        }
        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            
            foreach (var item in effects)
            {
                Effect effect = Effect.CreateEffect<Effect>(item,behavior);
                    effect.Init(Caster, ProcessData);
                    target.AddEffects(effect);
                
            }
        }
        public override bool OnTrigger(BattleRole target)
        {
            return duration != 0;
        }
    }
}
