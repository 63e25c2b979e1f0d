/*
 * Read-only settings, a property to add with its value and flags, which GetEffectType ties to
 * HpPerTriggerEffect.
 */
using System;

namespace BattleSystem
{
	public class HpPerTriggerEffectConfig : BattleEffectConfig
	{
		public readonly double HpCd;

		public readonly bool isPer;

		public readonly ERoleProperty addProp;

		public readonly bool isPropPer;

		public readonly double value;

		public readonly bool overBack;

		protected override Type GetEffectType()
		{
			return typeof(HpPerTriggerEffect);
		}
	}
}
