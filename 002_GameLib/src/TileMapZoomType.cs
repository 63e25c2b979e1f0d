
/*
 * Two zoom modes, with Normal as the zero default.
 */
namespace GameLib
{
	public enum TileMapZoomType
	{
		Normal = 0,
		UIShow = 1,
	}
}
