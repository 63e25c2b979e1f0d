/*
 * Config data for battle effects. GetObject pairs the Effect type returned by GetEffectType with
 * an argument array holding only this config. The effect classes' SetData reads that config back
 * as args[0]. The scene-event subtype adds its own effect lists and a trigger condition.
 */
using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Ref;

namespace BattleSystem
{
    [Serializable]
    public class SceneEventEffectConfig : BattleEffectConfig
    {
        public readonly BattleEffectConfig[] WorkingEffects;
        public readonly BattleEffectConfig[] CasterWorkingEffects;
        public readonly BattleEffectConfig[] AggroWorkingEffects;
        public readonly BattleEffectConfig[] SelfEffects;
        /// <summary>
        /// The field initializer gives BeHit as the default condition.
        /// </summary>
        public readonly EActionEvent ConditionType = EActionEvent.BeHit;
        public readonly int effectTimes;

        /// <summary>
        /// Binds this config to SceneEventEffect.
        /// </summary>
        protected override Type GetEffectType()
        {
            return typeof(SceneEventEffect);
        }
    }

    [Serializable]
    public abstract class BattleEffectConfig : Config, IParsableConfig<ReflectionData<Effect>>, IConfigRef
    {
        public readonly double Probability;
        public readonly double Duration;
        public readonly double Interval;

        [ConfigAsset]
        public readonly string StartEffect;
        public readonly EffectPosType StartEffectPos;

        [ConfigAsset]
        public readonly string ContinueEffect;
        public readonly EffectPosType ContinueEffectPos;

        [ConfigAsset]
        public readonly string EndEffect;
        public readonly EffectPosType EndEffectPos;

        public readonly bool IsCover;

        public readonly ERoleStatus[] EffectStatus;

        public readonly EEffectType[] EffectTypes;

        public ReflectionData<Effect> GetObject()
        {
            // The single-element array is what effect SetData implementations receive and cast as
            // args[0].
            return new ReflectionData<Effect>(GetEffectType(), new object[]
                {
                    this
                });
        }

        /// <summary>
        /// Each concrete config returns the runtime Effect subclass that should be built from it.
        /// </summary>
        protected abstract Type GetEffectType();

        /// <summary>
        /// Per-instance list; ConfigRef returns this same list, so changes callers make to it are
        /// shared.
        /// </summary>
        private List<Config> _configRef = new List<Config>();
        public List<Config> ConfigRef
        {
            get { return _configRef; }
        }
    }
}
