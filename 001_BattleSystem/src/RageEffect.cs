/*
 * On each trigger, adds rageValue to the target's Rage and dispatches RageChange, unless the
 * target has the NoAddRage status or this effect's own status mask carries that bit.
 */
using HonorCore.Ref;
using HonorCore.Set;

namespace BattleSystem
{
    public class RageEffect : BattleEffect
    {
        public double rageValue;

        public RageEffect()
        {
        }

        public override bool OnTrigger(BattleRole target)
        {
            if (!target.StatusCheck((uint)ERoleStatus.NoAddRage)
                && (EffectStatusMask & (uint)ERoleStatus.NoAddRage) == 0)
            {
                target.Data.AddBaseProperty(ERoleProperty.Rage, rageValue);
                target.DispatchEvent(EActionEvent.RageChange, target);
            }

            if (duration != 0)
            {
                return true;
            }

            // With zero duration, returns true only when this effect's own mask carries NoAddRage.
            return (EffectStatusMask & (uint)ERoleStatus.NoAddRage) != 0;
        }

        public override void SetData(params object[] args)
        {
            // rageValue stays 0 until SetData reads it from a RageEffectConfig in args[0].
            base.SetData(args);
            RageEffectConfig config = (RageEffectConfig) args[0];
            rageValue = config.RageValue;
        }
    }
}
