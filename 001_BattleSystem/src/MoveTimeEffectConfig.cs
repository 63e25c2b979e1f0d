/*
 * A read-only times value and skill list, tied to MoveTimeEffect by GetEffectType.
 */
namespace BattleSystem
{
	public class MoveTimeEffectConfig : BattleEffectConfig
	{
		public readonly double times;

		public readonly BattleSkillConfig[] skills;

		protected override System.Type GetEffectType()
		{
			return typeof(MoveTimeEffect);
		}
	}
}
