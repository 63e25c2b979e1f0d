/*
 * Holds target effect configs, which GetEffectType ties to HaloEffect.
 */
using System;

namespace BattleSystem
{
	public class HaloEffectConfig : BattleEffectConfig
	{
		public readonly BattleEffectConfig[] TargetEffects;

		protected override Type GetEffectType()
		{
			return typeof(HaloEffect);
		}
	}
}
