/*
 * Settings read by ChangeTargetEffect.SetData: the effects to grant, the flag that spreads them to
 * a Chief's troops, and the position type.
 */
namespace BattleSystem
{
	public class ChangeTargetEffectConfig : BattleEffectConfig
	{
		public readonly BattleEffectConfig[] WorkingEffects;

		public readonly bool isAll;

		public readonly ERolePosType posType;

		protected override System.Type GetEffectType()
		{
			return typeof(ChangeTargetEffect);
		}
	}
}
