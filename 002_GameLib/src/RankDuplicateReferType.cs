
/*
 * Two ranking criteria: BattleTime is zero and BattlePower is one.
 */
namespace GameLib
{
	public enum RankDuplicateReferType
	{
		BattleTime = 0,
		BattlePower = 1,
	}
}
