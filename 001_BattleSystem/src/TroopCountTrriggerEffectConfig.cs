/*
 * Three arrays of properties, values and isMul flags, tied to TroopCountTrriggerEffect by
 * GetEffectType.
 */
namespace BattleSystem
{
	public class TroopCountTrriggerEffectConfig : BattleEffectConfig
	{
		public readonly ERoleProperty[] propertys;

		public readonly double[] values;

		public readonly bool[] isMul;

		protected override System.Type GetEffectType()
		{
			return typeof(TroopCountTrriggerEffect);
		}
	}
}
