/*
 * Applies a property change to the effect's own role that shrinks by a fixed step on each trigger,
 * down to a floor. isPer chooses between a buff factor (the Per fields) and a base property (the
 * Value fields). firstPer or firsValue always holds the amount currently applied, so OnEnd removes
 * exactly that.
 */
using System;
using HonorCore.Config;

namespace BattleSystem
{
    public class GradualChangePropEffect : BattleEffect
    {
        public ERoleProperty prop;
        public bool isPer;

        public double firstPer;
        public double firsValue;

        public double minPer;
        public double minValue;

        public double everyTimePer;
        public double everyTimeValue;

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var data = (GradualChangePropEffectConfig)args[0];
            prop = data.prop;
            isPer = data.isPer;
            firstPer = data.firstPer;
            firsValue = data.firsValue;
            minPer = data.minPer;
            minValue = data.minValue;
            everyTimePer = data.everyTimePer;
            everyTimeValue = data.everyTimeValue;
        }
        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            if (isPer)
            {
                self.Data.AddBuffFactor(prop, firstPer);
            }
            else
            {
                self.Data.AddBaseProperty(prop, firsValue);
            }
        }
        /// <summary>
        /// The amount subtracted is the current, already reduced value, which matches what the
        /// triggers left applied.
        /// </summary>
        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            if (isPer)
            {
                self.Data.AddBuffFactor(prop, -firstPer);
            }
            else
            {
                self.Data.AddBaseProperty(prop, -firsValue);
            }
        }
        /// <summary>
        /// The old amount is removed, lowered by one step but never below the minimum, and then
        /// added again. Example: firstPer 0.3, everyTimePer 0.1 and minPer 0.1 give 0.2, then 0.1,
        /// then 0.1 on later triggers.
        /// </summary>
        public override bool OnTrigger(BattleRole target)
        {
            if (isPer)
            {
                self.Data.AddBuffFactor(prop, -firstPer);
                firstPer = Math.Max(firstPer - everyTimePer, minPer);
                self.Data.AddBuffFactor(prop, firstPer);
            }
            else
            {
                self.Data.AddBaseProperty(prop, -firsValue);
                firsValue = Math.Max(firsValue - everyTimeValue, minValue);
                self.Data.AddBaseProperty(prop, firsValue);
            }
            return base.OnTrigger(target);
        }
    }
}
