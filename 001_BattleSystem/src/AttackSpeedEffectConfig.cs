/*
 * Holds three read-only settings and, through its GetEffectType override, names AttackSpeedEffect
 * as its effect type.
 */
namespace BattleSystem
{
	public class AttackSpeedEffectConfig : BattleEffectConfig
	{
		public readonly double addPer;

		public readonly int maxLayers;

		public readonly bool IsStackable;

		protected override System.Type GetEffectType()
		{
			return typeof(AttackSpeedEffect);
		}
	}
}
