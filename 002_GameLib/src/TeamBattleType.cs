/*
 * Team battle outcomes 1 to 3; zero has no name.
 */
namespace GameLib
{
	public enum TeamBattleType
	{
		win = 1,
		fail = 2,
		notBattle = 3,
	}
}
