/*
 * Grants extra effects while the new target matches a configured position type, and takes them
 * away when it does not. SetData resolves the config's effect list once. OnStart subscribes to the
 * ChangeTarget event. Its handler creates effects on self and, for a Chief with isAll set, on its
 * troops, and records them in adds. A non-matching target, or OnEnd, marks every recorded effect
 * dispersed and empties adds.
 */
using System.Collections.Generic;
using HonorCore;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Ref;
using UnityEngine;

namespace BattleSystem
{
	public class ChangeTargetEffect : BattleEffect
	{
		/// <summary>
		/// Effects granted on the last match. A non-empty list means effects are already active,
		/// which blocks a second grant.
		/// </summary>
		private List<Effect> adds = new List<Effect>();

		private ReflectionData<Effect>[] WorkingEffects;

		private bool isAll;

		private ERolePosType posType;

		public override void SetData(params object[] args)
		{
			base.SetData(args);
			ChangeTargetEffectConfig changeTargetEffectConfig = (ChangeTargetEffectConfig)args[0];
			isAll = changeTargetEffectConfig.isAll;
			posType = changeTargetEffectConfig.posType;
			if (changeTargetEffectConfig.WorkingEffects != null)
			{
				WorkingEffects = new ReflectionData<Effect>[changeTargetEffectConfig.WorkingEffects.Length];
				for (int i = 0; i < WorkingEffects.Length; i++)
				{
					WorkingEffects[i] = changeTargetEffectConfig.WorkingEffects[i].GetObject();
				}
			}
		}

		public override void OnStart(BattleRole target)
		{
			base.OnStart(target);
			target.AddEvent(EBattleRoleEvent.ChangeTarget, OnChangeTarget);
		}

		private void OnChangeTarget(params object[] args)
		{
			// args[1] is read as the new target. A null target returns early and leaves any
			// granted effects in place.
			BattleRole battleRole = (BattleRole)args[1];
			if (battleRole == null)
			{
				return;
			}
			bool isMatch = false;
			switch (posType)
			{
			case ERolePosType.Near:
				isMatch = battleRole.IsNearType();
				break;
			case ERolePosType.Far:
				isMatch = battleRole.IsFarType();
				break;
			case ERolePosType.Wall:
				isMatch = battleRole.Data.battleRoleType == EBattleRoleType.Wall;
				break;
			}
			if (isMatch)
			{
				// Keeps repeated matching targets from stacking duplicates: effects are granted
				// once until a non-match clears adds.
				if (adds.Count >= 1)
				{
					return;
				}
				List<BattleRole> list = new List<BattleRole>();
				list.Add(self);
				if (isAll && self.Data.battleRoleType == EBattleRoleType.Chief)
				{
					list.AddRange(self.mTroops);
				}
				// Example: with two working effects and a Chief with three living troops, four
				// roles get two effects each, so eight effects are created.
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i].CheckDeath() || WorkingEffects == null)
					{
						continue;
					}
					for (int j = 0; j < WorkingEffects.Length; j++)
					{
						Effect effect = Effect.CreateEffect<Effect>(WorkingEffects[j], behavior);
						effect.Init(Caster, ProcessData);
						list[i].AddEffects(effect);
						adds.Add(effect);
					}
				}
			}
			else if (adds.Count > 0)
			{
				DisperseAll();
			}
		}

		private void DisperseAll()
		{
			for (int i = 0; i < adds.Count; i++)
			{
				adds[i].isDisperse = true;
			}
			// Clearing the list lets the next matching target grant fresh effects.
			adds.Clear();
		}

		public override void OnEnd(BattleRole target)
		{
			base.OnEnd(target);
			target.RemoveEvent(EBattleRoleEvent.ChangeTarget, OnChangeTarget);
			DisperseAll();
		}
	}
}
