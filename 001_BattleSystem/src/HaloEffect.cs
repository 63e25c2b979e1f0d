/*
 * Adds a set of effects to the target while the halo is active, and marks each of them dispersed
 * when the halo's source is killed. The source is the caster, or the caster of a Bullet when the
 * halo comes from one. SetData builds the effect templates, and OnStart creates new instances from
 * them and records them.
 */
using System.Collections.Generic;
using HonorCore.Enent;
using HonorCore.Ref;
using HonorCore.Config;

namespace BattleSystem
{
    public class HaloEffect : BattleEffect
    {
        /// <summary>
        /// targetEffects holds the configured templates. hadAdds holds the instances given out, so
        /// OnDeath can reach them.
        /// </summary>
        private List<ReflectionData<Effect>> targetEffects = new List<ReflectionData<Effect>>();
        private List<Effect> hadAdds = new List<Effect>();
        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            BattleRole deathSource;
            if (Caster is Bullet)
                deathSource = ((Bullet)Caster).caster;
            else
                deathSource = Caster;
            deathSource.AddEvent(EActionEvent.BeKilled, OnDeath);
            for (int i = 0; i < targetEffects.Count; i++)
			{
			    // A separate instance is created and initialised for each template on every start.
			    var e = Effect.CreateEffect<Effect>(targetEffects[i], behavior);
				e.Init(Caster, ProcessData);
                target.AddEffects(e);
                hadAdds.Add(e);
			}
        }

        private void OnDeath(params object[] args)
        {
            
            for (int i = 0; i < hadAdds.Count; i++)
            {
                // The effects are only flagged with isDisperse here. They are not removed from the
                // target in this method.
                hadAdds[i].isDisperse = true;
            }
        }
        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            // The source must be worked out the same way as in OnStart, or the BeKilled listener
            // added there would not be removed.
            BattleRole deathSource;
            if(Caster is Bullet)
                deathSource= ((Bullet)Caster).caster;
            else
                deathSource=Caster;
            deathSource.RemoveEvent(EActionEvent.BeKilled, OnDeath);
        }
        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var data = (HaloEffectConfig)args[0];
            // A null TargetEffects leaves the template list empty, so OnStart adds nothing.
            if (data.TargetEffects != null)
            {
                for (int i = 0; i < data.TargetEffects.Length; i++)
                {
                    targetEffects.Add(data.TargetEffects[i].GetObject());
                }
            }
        }


    }
}
