/*
 * Lengthens effects already on a target when this effect starts. SetData reads a status mask, a
 * flat extra time and a percentage. OnStart then walks every effect list in the target's Effects
 * and changes the duration of each unexpired timed effect whose status mask overlaps the
 * configured one.
 */
using HonorCore.Ref;
using HonorCore.Set;

namespace BattleSystem
{
    public class ExtandEffect : BattleEffect
    {
        public uint targetStatus;
        public double overtime;
        public double overper;

        public ExtandEffect(long id) : base(id)
        {
        }

        public ExtandEffect()
        {
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            ExtandEffectConfig config = (ExtandEffectConfig)args[0];
            targetStatus = BattleUtils.CombineMask<ERoleStatus>(config.TargetStatus);
            overtime = config.OverTime;
            overper = config.overPer;
        }

        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            // A zero mask can match nothing, so the whole scan is skipped.
            if (targetStatus != 0)
            {
                DictionaryExpand<long, ArrayList<Effect>> rDict = target.Effects;
                Effect effect;
                rDict.Foreach((key, item) =>
                {
                    for (int i = item.Size - 1; i > -1; i--)
                    {
                        effect = item[i];
                        // Effects with zero duration, or whose time passed has reached their
                        // duration, are left alone; the masks need share only one bit.
                        if (effect.duration != 0 && effect.TimePassed < effect.duration
                           && (targetStatus & effect.EffectStatusMask) != 0)
                        {
                            // A nonzero flat time wins over the percentage: with overtime 2,
                            // duration 4 becomes 6; with overtime 0 and overper 0.5, 4 becomes 4 *
                            // 1.5 = 6.
                            if (overtime != 0)
                            {
                                effect.duration += overtime;
                            }
                            else
                            {
                                effect.duration *= (1 + overper);
                            }
                        }
                    }
                    return true;
                });
            }
            // Set whether or not any effect matched.
            isDisperse = true;
        }

        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
        }
    }
}
