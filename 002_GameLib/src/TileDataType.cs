
/*
 * Tile codes stored as bytes, so every value must fit in 0 to 255; the highest used is 254. Each
 * pair of _min and _max members marks the two ends of a numeric range for one tile family, for
 * example water from 1 to 15. Single codes such as monster and the city_ members sit between or
 * after those ranges.
 */
namespace GameLib
{
	public enum TileDataType : byte
	{
		none = 0,
		water_min = 1,
		water_max = 15,
		caodi_min = 20,
		caodi_max = 29,
		xiaoshan_min = 30,
		xiaoshan_max = 33,
		shuiken_min = 40,
		shuiken_max = 42,
		shanmai_min = 45,
		shanmai_max = 47,
		liangshi_min = 51,
		liangshi_max = 58,
		mucai_min = 61,
		mucai_max = 68,
		shitou_min = 71,
		shitou_max = 78,
		tiekuang_min = 81,
		tiekuang_max = 88,
		shu_min = 90,
		shu_max = 96,
		forest_min = 130,
		forest_max = 131,
		/// <summary>
		/// The codes 100, 105 and 109 to 112 lie outside every _min/_max pair; shu ends at 96 and
		/// Way starts at 120.
		/// </summary>
		monster = 100,
		monsterBoss = 105,
		TownBuilding_LowBowTower = 109,
		TownBuilding_NormalBowTower = 110,
		TownBuilding_AdvancedBowTower = 111,
		TownBuilding_MagicBowTower = 112,
		Way_min = 120,
		Way_max = 125,
		sociaty_building_1 = 190,
		city_Player = 240,
		borderCloud = 249,
		city_dummy_2x2 = 250,
		city_Town = 252,
		city_City = 253,
		/// <summary>
		/// Declared after 253 but valued 251, so it falls between city_dummy_2x2 (250) and
		/// city_Town (252).
		/// </summary>
		city_KingCity = 251,
		city_AvalonCity = 254,
	}
}
