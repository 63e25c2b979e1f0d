/*
 * Town building tabs numbered 0 to 3 with no gaps.
 */
namespace GameLib
{
	public enum TownBuildingTagType
	{
		TownUpgrade = 0,
		CityDefence = 1,
		BowTower = 2,
		Storage = 3,
	}
}
