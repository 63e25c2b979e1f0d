
/*
 * Role exclusion criteria numbered 0 to 4 with no gaps.
 */
namespace GameLib
{
	public enum RoleExcludeOrder
	{
		InSlgFormation = 0,
		Dispatch = 1,
		Residue = 2,
		NotInLevelFormation = 3,
		SoldierType = 4,
	}
}
