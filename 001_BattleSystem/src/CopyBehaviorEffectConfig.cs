/*
 * Read-only settings tied to CopyBehaviorEffect by GetEffectType. CopySkillId starts as a
 * one-element array.
 */
namespace BattleSystem
{
	public class CopyBehaviorEffectConfig : BattleEffectConfig
	{
		public readonly double CopyCd;

		public readonly ESkillType[] CopySkillId = new ESkillType[1];

		protected override System.Type GetEffectType()
		{
			return typeof(CopyBehaviorEffect);
		}
	}
}
