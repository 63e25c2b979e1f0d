using System.Collections.Generic;

namespace BattleSystem
{
	/// <summary>
	/// Rolls once at start, then applies the working effects if the conditions hold and the lose
	/// effects if not.
	/// </summary>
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
			for (int j = 0; j < conditionActiveEffectConfig.WorkingEffects.Length; j++)
			{
				workingEffects.Add(conditionActiveEffectConfig.WorkingEffects[j].GetObject());
			}
			for (int num = 0; num < conditionActiveEffectConfig.LoseEffects.Length; num++)
			{
				loseEffects.Add(conditionActiveEffectConfig.LoseEffects[num].GetObject());
			}
			isCombine = conditionActiveEffectConfig.IsCombine;
			conditions = conditionActiveEffectConfig.Conditions;
		}

		public override void OnStart(BattleRole target)
		{
			base.OnStart(target);
			// A failed roll applies neither set, not even the lose effects.
			if (!CheckProbability(target))
			{
				return;
			}
			bool flag;
			// No conditions always counts as a pass.
			if (conditions.Length == 0)
			{
				flag = true;
			}
			else if (isCombine)
			{
				flag = true;
				for (int j = 0; j < conditions.Length; j++)
				{
					// All conditions are evaluated even after one fails, since &= does not
					// short-circuit.
					flag &= conditions[j].GetComparerResult(self, sceneEventParam);
				}
			}
			else
			{
				flag = false;
				for (int j = 0; j < conditions.Length; j++)
				{
					// Any single passing condition is enough; every comparer is still called.
					flag |= conditions[j].GetComparerResult(self, sceneEventParam);
				}
			}
			if (flag)
			{
				for (int num = 0; num < workingEffects.Count; num++)
				{
					Effect effect = Effect.CreateEffect<Effect>(workingEffects[num], behavior);
					effect.Init(Caster, ProcessData);
					target.AddEffects(new Effect[1] { effect });
				}
				return;
			}
			for (int num2 = 0; num2 < loseEffects.Count; num2++)
			{
				Effect effect2 = Effect.CreateEffect<Effect>(loseEffects[num2], behavior);
				effect2.Init(Caster, ProcessData);
				target.AddEffects(new Effect[1] { effect2 });
			}
		}
	}
}
