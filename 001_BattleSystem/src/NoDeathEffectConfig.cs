/*
 * A read-only effect list with maxCount, times and cd values, which GetEffectType ties to
 * NoDeathEffect.
 */
using System.Collections.Generic;
using HonorCore.Config;

namespace BattleSystem
{
	public class NoDeathEffectConfig : BattleEffectConfig
	{
		public readonly List<BattleEffectConfig> Effects;

		public readonly int maxCount;

		public readonly float times;

		public readonly float cd;

		protected override System.Type GetEffectType()
		{
			return typeof(NoDeathEffect);
		}
	}
}
