/*
 * Keeps a role from dying for a limited window, a limited number of times, and grants extra
 * effects each time. SetData reads the effect list, cooldown, charge count and window length, and
 * OnStart hooks the will-die event. OnWillDeath sets the InDeath disable mask, uses a charge, adds
 * the effects to the dying role and schedules the mask's reset. The handler and its delayed
 * callbacks share hadCount.
 */
using System.Collections.Generic;
using HonorCore.Ref;
using HonorCore.Enent;
using HonorCore.Mathlib;
namespace BattleSystem
{
    class NoDeathEffect : BattleEffect
    {
        private List<ReflectionData<Effect>> effects = new List<ReflectionData<Effect>>();
        private int maxCount;
        private float times;
        private int hadCount;

        private int CDFrame;
        private int lastFrame;
        private uint NODEATH = (uint)EBehaviorDisableMask.InDeath;
        private uint NORMAL = 0;
        public override void SetData(params object[] args)
        {
            NoDeathEffectConfig data = args[0] as NoDeathEffectConfig;
            base.SetData(args);
            List<ReflectionData<Effect>> buffs = new List<ReflectionData<Effect>>();
            for (int i = 0; i < data.Effects.Count; i++)
            {
                buffs.Add(data.Effects[i].GetObject());
            }
            effects.AddRange(buffs);

            // Converts seconds into frames; for example, cd 1 with FRAME_DELTA 0.05 gives 20.
            this.CDFrame = (int)(data.cd / BattleDefine.FRAME_DELTA);
            maxCount = data.maxCount;
            times = data.times;
            EffectStatusMask = NODEATH;
        }

        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            target.AddEvent(EActionEvent.WillDeath, OnWillDeath, true);
        }

        private void OnWillDeath(params object[] args)
        {
            BattleRole deathRole = (args[0] as BattleRole);
            // lastFrame starts at 0, so calls within CDFrame of frame 0 are ignored too. It is
            // updated before the count check, so calls after the charges run out still restart the
            // cooldown.
            if ((deathRole.battle.Frame - lastFrame) <= CDFrame)
            {
                return;
            }

            lastFrame = deathRole.battle.Frame;
            if (hadCount >= maxCount)
            {
                return;
            }

            EffectStatusMask = NODEATH;
            int thisCount = ++hadCount;
            deathRole.battle.Trigger.WaitForTrigger((int)(times / BattleDefine.FRAME_DELTA), () =>
            {
                // Only the callback from the latest trigger ends the window; an older callback
                // finds that hadCount has moved on and does nothing.
                if (thisCount != hadCount)
                {
                    return;
                }

                EffectStatusMask = NORMAL;
                // With maxCount 2, the end of the first window registers OnWillDeath again, and
                // the end of the second window disperses the effect.
                if (hadCount < maxCount)
                {
                    self.AddEvent(EActionEvent.WillDeath, OnWillDeath, true);
                }
                else
                {
                    isDisperse = true;
                }
            });
            
            for (int i = 0; i < effects.Count; i++)
            {
                // Builds fresh instances from the stored reflection data on each trigger.
                Effect effect = Effect.CreateEffect<Effect>(effects[i], behavior);
                effect.Init(Caster, ProcessData);
                deathRole.AddEffects(effect);
            }
        }
    }
}
