
/*
 * Share kinds numbered 1 and 2; zero has no name.
 */
namespace GameLib
{
	public enum ShareType
	{
		BattleReport = 1,
		Localization = 2,
	}
}
