/*
 * Attaches one of two sets of child effects to a target, depending on whether the configured
 * comparer conditions hold, and swaps between the sets when that result changes. SetData copies
 * the effect descriptors, conditions and limits from the config. OnStart evaluates the conditions
 * once and attaches either the working set or the lose set. Each OnTrigger re-evaluates them. On a
 * change, it flags the attached instances of the old set for dispersal and attaches fresh
 * instances of the new set. _isActive and the two instance lists carry state between calls, so
 * SetData must run before OnStart, and OnStart before OnTrigger.
 */
using System.Collections.Generic;
using HonorCore.Ref;

namespace BattleSystem
{
    public class ConditionSwitchEffect : BattleEffect
    {
        /// <summary>
        /// Descriptors copied from config; every switch into the met state instantiates a fresh
        /// effect from each one rather than reusing earlier instances.
        /// </summary>
        public List<ReflectionData<Effect>> workingEffects = new List<ReflectionData<Effect>>();
        public List<ReflectionData<Effect>> loseEffects = new List<ReflectionData<Effect>>();

        /// <summary>
        /// Each comparer is asked for a result against self with 0d as the second argument; an
        /// empty array counts as always met.
        /// </summary>
        public BattleComparerConfig[] conditions;

        /// <summary>
        /// True combines condition results with AND, false combines them with OR.
        /// </summary>
        public bool isCombine = false;

        /// <summary>
        /// count limits evaluations, and the OnStart evaluation is included; activeCount limits how
        /// often the state becomes met.
        /// </summary>
        public int count = 0;
        public int activeCount = 0;

        private int _evaluatedCount = 0;
        private int _activatedCount = 0;
        /// <summary>
        /// The state currently applied; OnTrigger compares the fresh result against it so that
        /// effects are only created or dispersed on a transition.
        /// </summary>
        private bool _isActive = false;

        /// <summary>
        /// Every instance created from the descriptors is stored here so that it can be flagged
        /// with isDisperse when the state flips away.
        /// </summary>
        private List<Effect> workingEffect = new List<Effect>();
        private List<Effect> loseEffect = new List<Effect>();

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var config = (ConditionSwitchEffectConfig)args[0];

            foreach(var i in config.WorkingEffects)
                workingEffects.Add(i.GetObject());
            foreach(var i in config.LoseEffects)
                loseEffects.Add(i.GetObject());

            isCombine = config.IsCombine;
            conditions = config.Conditions;

            count = config.Count;
            activeCount = config.ActiveCount;
        }

        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);

            // Example: results true and false give _isActive false when isCombine is set (AND) and
            // true when it is not (OR).
            if (conditions.Length == 0)
                _isActive = true;
            else if (isCombine)
            {
                _isActive = true;
                for(int i = 0; i < conditions.Length; i++)
                    _isActive &= conditions[i].GetComparerResult(self, 0d);
            }
            else
            {
                _isActive = false;
                for (int i = 0; i < conditions.Length; i++)
                    _isActive |= conditions[i].GetComparerResult(self, 0d);
            }

            if (_isActive)
            {
                for (int i = 0; i < workingEffects.Count; i++)
                {
                    // Each child is created under this effect's behavior and initialised with the
                    // same Caster and ProcessData, then attached to the target.
                    var effect = Effect.CreateEffect<Effect>(workingEffects[i], behavior);
                    effect.Init(Caster, ProcessData);
                    target.AddEffects(new Effect[] {effect});
                    workingEffect.Add(effect);
                }
                // An initial met state already uses up one activation.
                _activatedCount++;
            }
            else
            {
                for(int i = 0; i < loseEffects.Count; i++)
                {
                    var effect = Effect.CreateEffect<Effect>(loseEffects[i], behavior);
                    effect.Init(Caster, ProcessData);
                    target.AddEffects(new Effect[] {effect});
                    loseEffect.Add(effect);
                }
            }
            _evaluatedCount++;
        }

        public override bool OnTrigger(BattleRole target)
        {
            // A limit of zero means unlimited. With count 3, the check passes while _evaluatedCount is
            // 0, 1 or 2; the OnStart evaluation already counts as one.
            bool countOk = count == 0 ? true : _evaluatedCount < count;
            bool activeCountOk = activeCount == 0 ? true : _activatedCount < activeCount;

            // Once either limit is reached, the method returns false without evaluating anything
            // and without calling the base OnTrigger.
            if (!(countOk && activeCountOk))
                return false;

            bool conditionsMet;
            if (conditions.Length == 0)
                conditionsMet = true;
            else if (isCombine)
            {
                conditionsMet = true;
                for (int i = 0; i < conditions.Length; i++)
                    conditionsMet &= conditions[i].GetComparerResult(self, 0d);
            }
            else
            {
                conditionsMet = false;
                for (int i = 0; i < conditions.Length; i++)
                    conditionsMet |= conditions[i].GetComparerResult(self, 0d);
            }

            // When the result is unchanged, nothing is created or dispersed, but the evaluation
            // still counts toward count.
            if (conditionsMet != _isActive)
            {
                _isActive = conditionsMet;
                if (conditionsMet)
                {
                    // The flag is set on every instance stored in the list, since entries are
                    // never removed from it.
                    for (int i = 0; i < loseEffect.Count; i++)
                        loseEffect[i].isDisperse = true;

                    for (int i = 0; i < workingEffects.Count; i++)
                    {
                        var effect = Effect.CreateEffect<Effect>(workingEffects[i], behavior);
                        effect.Init(Caster, ProcessData);
                        target.AddEffects(new Effect[] {effect});
                        workingEffect.Add(effect);
                    }
                    // Example with activeCount 2: OnStart is met (1), a trigger flips to unmet,
                    // another flips back to met (2), and later calls return false.
                    _activatedCount++;
                }
                else
                {
                    for (int i = 0; i < workingEffect.Count; i++)
                    {
                        workingEffect[i].isDisperse = true;
                    }
                    for (int i = 0; i < loseEffects.Count; i++)
                    {
                        var effect = Effect.CreateEffect<Effect>(loseEffects[i], behavior);
                        effect.Init(Caster, ProcessData);
                        target.AddEffects(new Effect[] {effect});
                        loseEffect.Add(effect);
                    }
                }
            }

            _evaluatedCount++;
            return base.OnTrigger(target);
        }
    }
}
