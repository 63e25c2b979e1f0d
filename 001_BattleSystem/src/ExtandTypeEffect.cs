/*
 * Lengthens the remaining duration of other effects whenever the target raises an extend event.
 * OnStart subscribes OnEffect to EXTAND_SELF or EXTAND, depending on isForSelf, and OnEnd
 * unsubscribes from the same event. For each event, OnEffect adds overtime to the reported effect
 * if its type mask overlaps targetTypes or its ID appears in ids.
 */
using System.Collections.Generic;
using HonorCore;
using HonorCore.Enent;

namespace BattleSystem
{
    public class ExtandTypeEffect : BattleEffect
    {
        /// <summary>
        /// Bitmask combining the configured EEffectType values; it is ANDed with each candidate
        /// effect's EffectTypeMask.
        /// </summary>
        public uint targetTypes;
        public double overtime;
        public bool isForSelf;

        /// <summary>
        /// Stays null when the config has no ids, and OnEffect then treats every ID as unlisted.
        /// </summary>
        public List<long> ids;
        
        public ExtandTypeEffect(long id) : base(id)
        {
        }
        
        public ExtandTypeEffect()
        {
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var config = ((ExtandTypeEffectConfig)args[0]);
            targetTypes = BattleUtils.CombineMask<EEffectType>(config.TargetTypes);
            overtime = config.OverTime;
            isForSelf = config.IsForSelf;
            if (config.ids != null)
            {
                if (config.ids.Length > 0)
                {
                    ids = new List<long>();
                    for (int i = 0; i < config.ids.Length; i++)
                    {
                        ids.Add(config.ids[i]);
                    }
                }
            }
        }

        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            target.AddEvent(isForSelf ? ERoleEvent.EXTAND_SELF : ERoleEvent.EXTAND,OnEffect);
        }

        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            // The event choice must match OnStart, otherwise the handler stays subscribed.
            target.RemoveEvent(isForSelf ? ERoleEvent.EXTAND_SELF : ERoleEvent.EXTAND,OnEffect);
        }

        private void OnEffect(params object[] args)
        {
            // args[1] is expected to hold the effect being extended; effects that are not
            // BattleEffect are ignored.
            Effect effect = (Effect)args[1];
            var battleEffect = effect as BattleEffect;
            if      (battleEffect  == null)       return;
            // Example: with targetTypes 0b0110, mask 0b0100 overlaps and the effect is extended,
            // while mask 0b0001 falls back to the id list.
            if      ((targetTypes & battleEffect.EffectTypeMask) == 0)
            {
                if (ids == null || !ids.Contains(effect.ID))
                {
                    return;
                }
            }
            // Added on every matching event, so repeated events keep stacking extra duration.
            battleEffect.duration += overtime;
        }
    }
}
