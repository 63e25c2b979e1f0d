/*
 * A read-only target property with first, minimum and per-step amounts, each given in a Per form
 * and a Value form. GetEffectType ties them to GradualChangePropEffect.
 */
namespace BattleSystem
{
	public class GradualChangePropEffectConfig : BattleEffectConfig
	{
		public readonly ERoleProperty prop;

		public readonly bool isPer;

		public readonly double firstPer;

		public readonly double firsValue;

		public readonly double minPer;

		public readonly double minValue;

		public readonly double everyTimePer;

		public readonly double everyTimeValue;

		protected override System.Type GetEffectType()
		{
			return typeof(GradualChangePropEffect);
		}
	}
}
