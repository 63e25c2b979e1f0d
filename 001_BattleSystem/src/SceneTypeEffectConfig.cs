/*
 * Pairs a scene type with two outcome branches, each a Per value with an effect list.
 * GetEffectType ties them to SceneTypeEffect.
 */
namespace BattleSystem
{
	public class SceneTypeEffectConfig : BattleEffectConfig
	{
		public readonly ESecenType sceneType;

		public readonly double sucEffectsPer;

		public readonly BattleEffectConfig[] sucEffects;

		public readonly double failEffectsPer;

		public readonly BattleEffectConfig[] failEffects;

		protected override System.Type GetEffectType()
		{
			return typeof(SceneTypeEffect);
		}
	}
}
