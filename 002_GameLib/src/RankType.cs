
/*
 * Ranking types 0, 1 and 6 to 9, then ArmyGroup and MapBoss at 300 and 301.
 */
namespace GameLib
{
	public enum RankType
	{
		Personal = 0,
		Personal1 = 1,
		ArmyGroup = 300,
		MapBoss = 301,
		AtkCityAwardMail = 6,
		DarkSoulAttack = 7,
		MagicDragonHole = 8,
		Duplicate = 9,
	}
}
