
/*
 * Ranking criteria coded in hundreds (100, 200, 300); zero has no name.
 */
namespace GameLib
{
	public enum RankArmyGroupReferType
	{
		LV = 100,
		Power = 200,
		TotalFightCapacity = 300,
	}
}
