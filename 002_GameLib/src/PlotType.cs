
/*
 * Plot categories numbered 1 to 6; zero has no named member.
 */
namespace GameLib
{
	public enum PlotType
	{
		MainType = 1,
		ChapterType = 2,
		CheckPointType = 3,
		FormationType = 4,
		BattleType = 5,
		CityPortalClick = 6,
	}
}
