/*
 * Trigger events plus target and caster effect lists, tied to SignEffect by GetEffectType.
 */
using System;
using HonorCore.Config;

namespace BattleSystem
{
	public class SignEffectConfig : BattleEffectConfig
	{
		/// <summary>
		/// Starts with one slot that holds the enum's default value.
		/// </summary>
		public readonly EActionEvent[] triggerConditions = new EActionEvent[1];

		public readonly BattleEffectConfig[] TargetEffects;

		public readonly BattleEffectConfig[] CasterEffects;

		protected override Type GetEffectType()
		{
			return typeof(SignEffect);
		}
	}
}
