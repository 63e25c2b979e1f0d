/*
 * Spawns follow-up effects whenever the role event reports an effect. SetData copies the effect
 * templates and builds a type mask. OnStart subscribes OnEffect to the ING event when isForSelf is
 * set and to DID otherwise, and OnEnd unsubscribes it. On each event, the reported effect's status
 * mask is tested against the type mask. Every working template, or else every lose template, is
 * then instantiated with this effect's Caster and ProcessData and added to the role from the
 * event.
 */
using System.Collections.Generic;

namespace BattleSystem
{
	public class CheckTypeEffect : BattleEffect
	{
		public List<HonorCore.Ref.ReflectionData<Effect>> workingEffects = new List<HonorCore.Ref.ReflectionData<Effect>>();

		public List<HonorCore.Ref.ReflectionData<Effect>> loseEffects = new List<HonorCore.Ref.ReflectionData<Effect>>();

		/// <summary>
		/// Zero means no type filter, so OnEffect always takes the working branch.
		/// </summary>
		public uint workingTypesMark;

		public bool isCombine;

		public bool isForSelf;

		public override void SetData(params object[] args)
		{
			base.SetData(args);
			CheckTypeEffectConfig checkTypeEffectConfig = (CheckTypeEffectConfig)args[0];
			for (int i = 0; i < checkTypeEffectConfig.WorkingEffects.Length; i++)
			{
				workingEffects.Add(checkTypeEffectConfig.WorkingEffects[i].GetObject());
			}
			for (int j = 0; j < checkTypeEffectConfig.LoseEffects.Length; j++)
			{
				loseEffects.Add(checkTypeEffectConfig.LoseEffects[j].GetObject());
			}
			workingTypesMark = BattleUtils.CombineMask<EEffectType>(checkTypeEffectConfig.WorkingTypes);
			isCombine = checkTypeEffectConfig.IsCombine;
			isForSelf = checkTypeEffectConfig.IsForSelf;
		}

		public override void OnStart(BattleRole target)
		{
			base.OnStart(target);
			target.AddEvent(isForSelf ? ERoleEvent.ING : ERoleEvent.DID, OnEffect);
		}

		public override void OnEnd(BattleRole target)
		{
			base.OnEnd(target);
			// This must pick the same event as OnStart, so isForSelf has to stay unchanged between
			// the two calls or the handler stays registered.
			target.RemoveEvent(isForSelf ? ERoleEvent.ING : ERoleEvent.DID, OnEffect);
		}

		private void OnEffect(params object[] args)
		{
			BattleRole battleRole = (BattleRole)args[0];
			Effect effect = (Effect)args[1];
			// With isCombine every masked bit must be present, otherwise any one is enough. For
			// example, mask 0b0110 with effect mask 0b0100 fails the combined test but passes the
			// any test.
			bool isWorking = isCombine
				? (effect.EffectStatusMask & workingTypesMark) == workingTypesMark
				: (effect.EffectStatusMask & workingTypesMark) != 0;
			if (isWorking || workingTypesMark == 0)
			{
				for (int i = 0; i < workingEffects.Count; i++)
				{
					Effect workingEffect = Effect.CreateEffect<Effect>(workingEffects[i], behavior);
					workingEffect.Init(Caster, ProcessData);
					Effect[] effects = new Effect[1] { workingEffect };
					battleRole.AddEffects(effects);
				}
				return;
			}
			for (int j = 0; j < loseEffects.Count; j++)
			{
				Effect loseEffect = Effect.CreateEffect<Effect>(loseEffects[j], behavior);
				loseEffect.Init(Caster, ProcessData);
				Effect[] effects = new Effect[1] { loseEffect };
				battleRole.AddEffects(effects);
			}
		}
	}
}
