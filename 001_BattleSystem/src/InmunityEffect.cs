/*
 * Installs an effect filter on a target while this effect is active. SetData builds status and
 * type masks from the config. OnStart registers FilterEffect with the target only when at least
 * one mask is nonzero, and OnEnd removes that same delegate, so one instance must receive both
 * calls.
 */
using HonorCore.Ref;
using HonorCore.Set;
using System;

namespace BattleSystem
{
    public class InmunityEffect : BattleEffect
    {
        public uint InmunityStatusMask;
        public uint InmunityTypeMask;

        /// <summary>
        /// Keeps the exact delegate that was added so OnEnd can remove it; it stays null when both
        /// masks are zero.
        /// </summary>
        private Func<Effect, bool> _inmunityTypeFunc;

        public InmunityEffect(long id) : base(id)
        {
        }

        public InmunityEffect()
        {
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            InmunityEffectConfig config = (InmunityEffectConfig)args[0];
            InmunityStatusMask = BattleUtils.CombineMask<ERoleStatus>(config.InmunityStatus);
            InmunityTypeMask = BattleUtils.CombineMask<EEffectType>(config.InmunityTypes);
        }

        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            if (InmunityStatusMask != 0 || InmunityTypeMask != 0)
            {
                _inmunityTypeFunc = FilterEffect;
                target.AddEffectFilter(_inmunityTypeFunc);
            }
        }

        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            if (_inmunityTypeFunc != null)
            {
                target.RemoveEffectFilter(_inmunityTypeFunc);
            }
        }

        private bool FilterEffect(Effect effect)
        {
            // Any effect that is not a BattleEffect returns false.
            if (!(effect is BattleEffect))
            {
                return false;
            }

            BattleEffect battleEffect = (BattleEffect)effect;
            if (InmunityTypeMask != 0)
            {
                // With a type mask set, an effect sharing no type bit returns true at once; one
                // that shares a type bit returns false when no status mask is set.
                if ((battleEffect.EffectTypeMask & InmunityTypeMask) == 0)
                {
                    return true;
                }

                if (InmunityStatusMask == 0)
                {
                    return false;
                }
            }

            // Otherwise a shared status bit returns false: with type mask 1 and status mask 2, an
            // effect of type 1 and status 2 gives false, and one with type 1 and status 0 gives
            // true.
            return (battleEffect.EffectStatusMask & InmunityStatusMask) == 0;
        }
    }
}
