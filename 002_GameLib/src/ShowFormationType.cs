
/*
 * Two formation kinds, with SlgFormation as the zero default.
 */
namespace GameLib
{
	public enum ShowFormationType
	{
		SlgFormation = 0,
		LevelFormation = 1,
	}
}
