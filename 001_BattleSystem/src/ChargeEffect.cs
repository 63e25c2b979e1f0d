/*
 * Applies a set of effects while it lasts and can make the holder's super skill free until the
 * next skill cast. SetData resolves the configured effects and skills once. OnStart stores the
 * holder, hooks ReadyAttackOrSkill and CastSkill, and adds the effects. Without overSuerSkill, the
 * first ReadyAttackOrSkill disperses this effect. With it, rageCost is set to zero on ready, then
 * restored from config on cast, and this effect disperses. OnEnd unhooks both events, disperses
 * the added effects when endClear is set, and fires each overSkill event on the target.
 */
using HonorCore;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Ref;
using UnityEngine;

namespace BattleSystem
{
	internal class ChargeEffect : BattleEffect
	{
		private ReflectionData<Effect>[] WorkingEffects;

		private Effect[] added;

		private bool endClear;

		private BattleRole me;

		private BattleSkillConfig[] overSkill;

		private bool overSuerSkill;

		private IActionEvent[] overSkills;

		public override void SetData(params object[] args)
		{
			base.SetData(args);
			ChargeEffectConfig chargeEffectConfig = (ChargeEffectConfig)args[0];
			if (chargeEffectConfig.WorkingEffects != null)
			{
				WorkingEffects = new ReflectionData<Effect>[chargeEffectConfig.WorkingEffects.Length];
				for (int i = 0; i < WorkingEffects.Length; i++)
				{
					WorkingEffects[i] = chargeEffectConfig.WorkingEffects[i].GetObject();
				}
				// Sized to match the effect list, so OnStart can store each created effect by
				// index for OnEnd to disperse.
				added = new Effect[chargeEffectConfig.WorkingEffects.Length];
			}
			endClear = chargeEffectConfig.isEndClear;
			overSuerSkill = chargeEffectConfig.overSuerSkill;
			overSkill = chargeEffectConfig.overSkill;
			if (overSkill != null && overSkill.Length > 0)
			{
				overSkills = new IActionEvent[overSkill.Length];
				for (int j = 0; j < overSkill.Length; j++)
				{
					overSkills[j] = overSkill[j].GetObject().SetBehavior(behavior);
				}
			}
		}

		public override void OnStart(BattleRole target)
		{
			base.OnStart(target);
			me = target;
			target.AddEvent(EActionEvent.ReadyAttackOrSkill, OnSuperSkill);
			target.AddEvent(EActionEvent.CastSkill, OnSuperSkillEnd);
			if (WorkingEffects != null)
			{
				for (int i = 0; i < WorkingEffects.Length; i++)
				{
					Effect effect = Effect.CreateEffect<Effect>(WorkingEffects[i], behavior);
					effect.Init(Caster, ProcessData);
					target.AddEffects(effect);
					added[i] = effect;
				}
			}
		}

		private void OnSuperSkill(params object[] args)
		{
			if (!overSuerSkill)
			{
				isDisperse = true;
				return;
			}
			// Only the SuperSkill behavior's cost is changed. OnSuperSkillEnd reads the configured
			// RageCost back by that behavior's id.
			if (me.behaviors.TryGetValue(EBehaviorType.SuperSkill, out var value))
			{
				((BattleBehavior)value).rageCost = 0;
			}
		}

		private void OnSuperSkillEnd(params object[] args)
		{
			if (!overSuerSkill)
			{
				return;
			}
			if (me.behaviors.TryGetValue(EBehaviorType.SuperSkill, out var value))
			{
				((BattleBehavior)value).rageCost = ConfigManager.Instance.GetConfigFromDic<BattleBehaviorConfig>(((BattleBehavior)value).id, null).RageCost;
			}
			// Dispersing right after the cost is restored keeps the free cost to a single cast.
			isDisperse = true;
		}

		public override void OnEnd(BattleRole target)
		{
			base.OnEnd(target);
			target.RemoveEvent(EActionEvent.ReadyAttackOrSkill, OnSuperSkill);
			target.RemoveEvent(EActionEvent.CastSkill, OnSuperSkillEnd);
			if (added != null && endClear)
			{
				for (int j = 0; j < added.Length; j++)
				{
					added[j].isDisperse = true;
				}
			}
			if (overSkills != null && overSkills.Length > 0)
			{
				for (int i = 0; i < overSkills.Length; i++)
				{
					overSkills[i].OnEvent(target, ProcessData);
				}
			}
		}
	}
}
