/*
 * Settings read by ChargeEffect.SetData. GetEffectType ties them to ChargeEffect, and isEndClear
 * starts as true.
 */
namespace BattleSystem
{
	public class ChargeEffectConfig : BattleEffectConfig
	{
		public readonly BattleEffectConfig[] WorkingEffects;

		public readonly BattleSkillConfig[] overSkill;

		public readonly bool overSuerSkill;

		public readonly bool isEndClear = true;

		protected override System.Type GetEffectType()
		{
			return typeof(ChargeEffect);
		}
	}
}
