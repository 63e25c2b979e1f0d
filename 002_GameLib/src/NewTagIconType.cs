
/*
 * Tag icon categories numbered from 0 to 35 with no gaps, so casting a value to int gives a dense
 * index into a 36-slot table.
 */
namespace GameLib
{
	public enum NewTagIconType
	{
		Biography = 0,
		Equip = 1,
		Soldier = 2,
		Strength = 3,
		UpLevel = 4,
		UpStage = 5,
		UpStar = 6,
		/// <summary>
		/// All sits at 7, in the middle of the list, so unlike the end members elsewhere it is not
		/// a count of the members before it.
		/// </summary>
		All = 7,
		Resource = 8,
		Enemy = 9,
		Friend = 10,
		Friend_Favorite = 11,
		Personal = 12,
		Guild = 13,
		TownDonate = 14,
		TownTask = 15,
		Goods = 16,
		Other_2 = 17,
		War = 18,
		Gain = 19,
		City = 20,
		TownCityDefence = 21,
		BowTower = 22,
		Storage = 23,
		CheckView = 24,
		Patrol = 25,
		Garrison = 26,
		Monster = 27,
		PlayerCity = 28,
		MagicDragonHole = 29,
		CityDefenceTechnology = 30,
		ResourceTechnology = 31,
		SoldierTechnology = 32,
		DevelopmentTechnology = 33,
		DragonSkill = 34,
		DragonCrest = 35,
	}
}
