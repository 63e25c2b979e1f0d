/*
 * Serializable settings for RoleEventEffect, chosen by GetEffectType: an event to react to,
 * separate effect lists for working, caster, aggro and self targets, a skill list and an
 * effectTimes count.
 */
using System;
using HonorCore.Config;

namespace BattleSystem
{
	[Serializable]
	public class RoleEventEffectConfig : BattleEffectConfig
	{
		/// <summary>
		/// Defaults to BeHit unless set otherwise.
		/// </summary>
		public readonly EActionEvent ConditionType = EActionEvent.BeHit;

		public readonly BattleEffectConfig[] WorkingEffects;

		public readonly BattleEffectConfig[] CasterWorkingEffects;

		public readonly BattleEffectConfig[] AggroWorkingEffects;

		public readonly BattleEffectConfig[] SelfEffects;

		public readonly BattleSkillConfig[] skills;

		public readonly int effectTimes;

		protected override Type GetEffectType()
		{
			return typeof(RoleEventEffect);
		}
	}
}
