
/*
 * Views that sort roles, numbered 0 to 2 with no gaps.
 */
namespace GameLib
{
	public enum RoleSortViewOrder
	{
		SlgFormationView = 0,
		LevelFormationView = 1,
		HeroView = 2,
	}
}
