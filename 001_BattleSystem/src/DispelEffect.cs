/*
 * Removes effects from a target when it starts. SetData turns the configured status and
 * effect-type lists into bit masks, and OnStart passes both masks to the target's ClearEffects.
 */
using HonorCore.Ref;
using HonorCore.Set;

namespace BattleSystem
{
    public class DispelEffect : BattleEffect
    {
        public uint effectStatusMask;
        public uint effectTypeMask;
        public DispelEffect(long id) : base(id)
        {
        }

        public DispelEffect()
        {
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            // args[0] must be a DispelEffectConfig or the cast throws, and both masks stay zero
            // until SetData has run.
            DispelEffectConfig config = (DispelEffectConfig)args[0];
            effectStatusMask = BattleUtils.CombineMask<ERoleStatus>(config.DispelEffectStatus);
            effectTypeMask = BattleUtils.CombineMask<EEffectType>(config.DispelEffectTypes);
        }

        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);

            target.ClearEffects(true, effectStatusMask, effectTypeMask);
        }
    }
}
