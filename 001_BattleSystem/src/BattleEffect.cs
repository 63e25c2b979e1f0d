/*
 * Builds the shared part of a configured battle effect. SetData unpacks a config object and a
 * behaviour from its argument array into the visual effect names and anchor positions, plus the
 * timing, probability, type and status masks and cover flag held by Effect. CheckProbability rolls
 * the battle's random source against that probability. OnStart and OnEnd wrap the base lifecycle
 * with role-level side effects: they raise the target's strengthen counter and notify the root
 * caster when the caster is a dummy role. Subclasses extend SetData by calling it and then reading
 * their own fields from the same args[0].
 */
using System;
using HonorCore.Config;
using System.Runtime.CompilerServices;

namespace BattleSystem
{
    public abstract class BattleEffect : Effect, IConfigurable<BattleEffectConfig>
    {
        /// <summary>
        /// Only SetConfig writes this. SetData does not touch it, so Config stays null unless
        /// SetConfig is called separately.
        /// </summary>
        private BattleEffectConfig _config = null;

        public string startEffect;    // 开始播放特效
        public EffectPosType startEffectPos;
        public string continuedEffect; // 持续特效
        public EffectPosType continuedEffectPos;
        public string endEffect;   // 最终特效
        public EffectPosType endEffectPos;

        public BattleEffect(long id) : base(id) { }
        public BattleEffect() { }

        public BattleEffectConfig Config
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _config; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetConfig(BattleEffectConfig config)
        {
            _config = config;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetData(params object[] args)
        {
            // args[0] must be a BattleEffectConfig or a subclass, and args[1] a BattleBehavior. A
            // wrong type throws InvalidCastException, and an array shorter than two throws
            // IndexOutOfRangeException.
            BattleEffectConfig config = (BattleEffectConfig)args[0];
            this.ID = config.id;
            this.behavior = (BattleBehavior)args[1];
            this.interval = config.Interval;
            
            this.startEffect = config.StartEffect;
            this.startEffectPos = config.StartEffectPos;
            this.continuedEffect = config.ContinueEffect;
            this.continuedEffectPos = config.ContinueEffectPos;
            this.endEffect = config.EndEffect;
            this.endEffectPos = config.EndEffectPos;

            // Both fields start at the configured Duration. BuffEffect treats a realDuration of 0
            // as an instant effect.
            this.duration = config.Duration;
            this.realDuration = config.Duration;
            this.probability = config.Probability;
            // The config lists become bit masks, which OnStart tests with a bitwise AND.
            this.EffectTypeMask = BattleUtils.CombineMask(config.EffectTypes);
            this.EffectStatusMask = BattleUtils.CombineMask(config.EffectStatus);
            this.Cover = config.IsCover;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CheckProbability(BattleRole target)
        {
            // An exact 1.0 skips the random draw, so certain effects consume no random number.
            // Otherwise the roll passes only when the draw is below probability.
            return probability == 1.0f ||
                   target.battle.Random.randomDouble() < probability;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);

            // Either the Cantaloupe or the Strengthen flag raises StrengthenCount. OnEnd does not
            // lower it again.
            if ((this.EffectTypeMask & ((int)EEffectType.Cantaloupe | (int)EEffectType.Strengthen))>0)
            {
                target.StrengthenCount++;
            }

            // For a dummy caster, the event goes to the top of the dummy chain, so the real caster
            // hears about effects applied by its dummies.
            if(Caster is DummyRole)
                (Caster as DummyRole).RootCaster.DispatchEvent(ERoleEvent.CasterEffectStart, target, this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            if (Caster is DummyRole)
                (Caster as DummyRole).RootCaster.DispatchEvent(ERoleEvent.CasterEffectEnd, target, this);
        }
    }
}
