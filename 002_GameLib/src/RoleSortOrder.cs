
/*
 * Role sort keys 0 to 3, with end = 4 equal to their count.
 */
namespace GameLib
{
	public enum RoleSortOrder
	{
		Lv = 0,
		Quality = 1,
		SoldierType = 2,
		Milltary = 3,
		end = 4,
	}
}
