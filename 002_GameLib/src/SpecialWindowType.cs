
/*
 * Special window kinds numbered 0 to 10 with no gaps, with USERLVUP as the zero default.
 */
namespace GameLib
{
	public enum SpecialWindowType
	{
		USERLVUP = 0,
		VIPLVUP = 1,
		CITYEXLIE = 2,
		USESHEILDTOKEN = 3,
		DEFENCEWALLGARRISON = 4,
		CITYBATTLEATTACK = 5,
		VIPEXPADD = 6,
		WarHallGuide = 7,
		DragonCrystalGuide = 8,
		MonsterGuide = 9,
		EquipGudie = 10,
	}
}
