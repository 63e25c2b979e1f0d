/*
 * Checks its conditions only once, in OnStart, and registers no event handlers. It first rolls
 * CheckProbability, then evaluates the comparers against self and sceneEventParam. If they hold,
 * it adds a fresh instance of each working template to the target; if not, it adds a fresh
 * instance of each lose template.
 */
using System.Collections.Generic;

namespace BattleSystem
{
	public class ConditionActiveEffect : BattleEffect
	{
		public List<HonorCore.Ref.ReflectionData<Effect>> workingEffects = new List<HonorCore.Ref.ReflectionData<Effect>>();

		public List<HonorCore.Ref.ReflectionData<Effect>> loseEffects = new List<HonorCore.Ref.ReflectionData<Effect>>();

		public BattleComparerConfig[] conditions;

		public bool isCombine;

		public double sceneEventParam;

		public override void SetData(params object[] args)
		{
			base.SetData(args);
			ConditionActiveEffectConfig conditionActiveEffectConfig = (ConditionActiveEffectConfig)args[0];
			for (int i = 0; i < conditionActiveEffectConfig.WorkingEffects.Length; i++)
			{
				workingEffects.Add(conditionActiveEffectConfig.WorkingEffects[i].GetObject());
			}
			for (int i = 0; i < conditionActiveEffectConfig.LoseEffects.Length; i++)
			{
				loseEffects.Add(conditionActiveEffectConfig.LoseEffects[i].GetObject());
			}
			isCombine = conditionActiveEffectConfig.IsCombine;
			conditions = conditionActiveEffectConfig.Conditions;
		}

		public override void OnStart(BattleRole target)
		{
			base.OnStart(target);
			if (!CheckProbability(target))
			{
				// A failed roll adds neither working nor lose effects.
				return;
			}
			bool conditionsMet;
			// An empty condition list counts as met, so the working effects are added.
			if (conditions.Length == 0)
			{
				conditionsMet = true;
			}
			else if (isCombine)
			{
				conditionsMet = true;
				for (int j = 0; j < conditions.Length; j++)
				{
					// The non-short-circuit &= and |= evaluate every comparer, even after the
					// result is already settled.
					conditionsMet &= conditions[j].GetComparerResult(self, sceneEventParam);
				}
			}
			else
			{
				conditionsMet = false;
				for (int j = 0; j < conditions.Length; j++)
				{
					conditionsMet |= conditions[j].GetComparerResult(self, sceneEventParam);
				}
			}
			if (conditionsMet)
			{
				for (int i = 0; i < workingEffects.Count; i++)
				{
					// A new Effect is created from the template on every start, using this
					// effect's behavior, Caster and ProcessData.
					Effect effect = Effect.CreateEffect<Effect>(workingEffects[i], behavior);
					effect.Init(Caster, ProcessData);
					target.AddEffects(new Effect[1] { effect });
				}
				return;
			}
			for (int i = 0; i < loseEffects.Count; i++)
			{
				Effect loseEffect = Effect.CreateEffect<Effect>(loseEffects[i], behavior);
				loseEffect.Init(Caster, ProcessData);
				target.AddEffects(new Effect[1] { loseEffect });
			}
		}
	}
}
