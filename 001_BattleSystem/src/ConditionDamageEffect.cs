/*
 * Adds damageFactor to damage when the comparers hold, by listening on two role events. OnEffect
 * raises the factor of any DamageEffect reported through ING or DID, and OnCommonAttack raises the
 * factor of a CommonAttackSkill reported through ATTACK_ING or ATTACK_DID. isForSelf selects the
 * ING pair when true and the DID pair otherwise, and OnStart and OnEnd add and remove the same two
 * handlers. Both handlers share CheckConditions, which re-evaluates the comparers on every event.
 */
using System.Runtime.CompilerServices;

namespace BattleSystem
{
	public class ConditionDamageEffect : BattleEffect
	{
		public BattleComparerConfig[] conditions;

		public bool isCombine;

		public double damageFactor;

		public bool isForSelf;

		public double sceneEventParam;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ConditionDamageEffect(long id)
			: base(id)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ConditionDamageEffect()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetData(params object[] args)
		{
			base.SetData(args);
			ConditionDamageEffectConfig conditionDamageEffectConfig = (ConditionDamageEffectConfig)args[0];
			conditions = conditionDamageEffectConfig.Conditions;
			isCombine = conditionDamageEffectConfig.IsCombine;
			isForSelf = conditionDamageEffectConfig.IsForSelf;
			damageFactor = conditionDamageEffectConfig.DamageFactor;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnStart(BattleRole target)
		{
			base.OnStart(target);
			target.AddEvent(isForSelf ? ERoleEvent.ING : ERoleEvent.DID, OnEffect);
			target.AddEvent(isForSelf ? ERoleEvent.ATTACK_ING : ERoleEvent.ATTACK_DID, OnCommonAttack);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnEnd(BattleRole target)
		{
			base.OnEnd(target);
			target.RemoveEvent(isForSelf ? ERoleEvent.ING : ERoleEvent.DID, OnEffect);
			target.RemoveEvent(isForSelf ? ERoleEvent.ATTACK_ING : ERoleEvent.ATTACK_DID, OnCommonAttack);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnCommonAttack(params object[] args)
		{
			CommonAttackSkill commonAttackSkill = (CommonAttackSkill)args[0];
			BattleRole battleRole = (BattleRole)args[1];
			if (CheckConditions())
			{
				// The bonus is additive and applied per event. If the same skill is reported twice
				// while the conditions hold, a factor of 1.0 with a damageFactor of 0.2 becomes
				// 1.4.
				commonAttackSkill.damageFactor += damageFactor;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnEffect(params object[] args)
		{
			BattleRole battleRole = (BattleRole)args[0];
			Effect effect = (Effect)args[1];
			// Effects that are not DamageEffect instances get no bonus.
			if (!(effect is DamageEffect))
			{
				return;
			}
			DamageEffect damageEffect = (DamageEffect)effect;
			if (CheckConditions())
			{
				damageEffect.damageFactor += damageFactor;
			}
		}

		private bool CheckConditions()
		{
			// With no conditions, the bonus applies on every event. Otherwise isCombine requires
			// every comparer to pass, and without it any one is enough.
			if (conditions.Length == 0)
			{
				return true;
			}
			bool conditionsMet;
			if (isCombine)
			{
				conditionsMet = true;
				for (int i = 0; i < conditions.Length; i++)
				{
					conditionsMet &= conditions[i].GetComparerResult(self, sceneEventParam);
				}
			}
			else
			{
				conditionsMet = false;
				for (int i = 0; i < conditions.Length; i++)
				{
					conditionsMet |= conditions[i].GetComparerResult(self, sceneEventParam);
				}
			}
			return conditionsMet;
		}
	}
}
