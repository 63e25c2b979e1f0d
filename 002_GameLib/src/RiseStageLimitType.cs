
/*
 * Stage-rise limit kinds 0 to 5, with end = 6 equal to their count.
 */
namespace GameLib
{
	public enum RiseStageLimitType
	{
		MaxLevel = 0,
		PlayerLevel = 1,
		HeroLevel = 2,
		StageCell = 3,
		Material = 4,
		Card = 5,
		end = 6,
	}
}
