/*
 * An event, a skill list and a count tied to TriggerTimeEffect by GetEffectType. The event
 * defaults to Hurt.
 */
using System;
using HonorCore.Config;

namespace BattleSystem
{
	public class TriggerTimeEffectConfig : BattleEffectConfig
	{
		public readonly EActionEvent ConditionType = EActionEvent.Hurt;

		public readonly BattleSkillConfig[] skills;

		public readonly int count;

		protected override Type GetEffectType()
		{
			return typeof(TriggerTimeEffect);
		}
	}
}
