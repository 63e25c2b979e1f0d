
/*
 * Jump targets numbered 0 to 16 with no gaps, with None as the zero default.
 */
namespace GameLib
{
	public enum eJumpFuncType
	{
		None = 0,
		CustomOpen = 1,
		FightNormalFB = 2,
		FightDifficultyFB = 3,
		Shop = 4,
		Map = 5,
		Sociaty = 6,
		SociatyTech = 7,
		SociatyShop = 8,
		Chat = 9,
		Activity = 10,
		XunFang = 11,
		EmperorTask = 12,
		SociatyDoante = 13,
		CityDonate = 14,
		Building = 15,
		MagicDragonStore = 16,
	}
}
