/*
 * A read-only skill list and flag, which GetEffectType ties to FixedTimeSkillEffect.
 */
namespace BattleSystem
{
	public class FixedTimeSkillEffectConfig : BattleEffectConfig
	{
		public readonly BattleSkillConfig[] skills;

		public readonly bool isAcitonOnStar;

		protected override System.Type GetEffectType()
		{
			return typeof(FixedTimeSkillEffect);
		}
	}
}
