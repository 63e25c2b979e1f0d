/*
 * Warehouse kinds 1 to 4, with None = 0 declared last.
 */
namespace GameLib
{
	public enum WareHouseType
	{
		Forage = 1,
		WoodGain = 2,
		IronGain = 3,
		Mineral = 4,
		None = 0,
	}
}
