/*
 * Storage goods kinds numbered 0 to 5 with no gaps.
 */
namespace GameLib
{
	public enum TownStorageGoodsType
	{
		Forage = 0,
		Wood = 1,
		Mineral = 2,
		Iron = 3,
		JuMa = 4,
		Bower = 5,
	}
}
