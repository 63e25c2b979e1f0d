
namespace GameLib
{
	/// <summary>
	/// Show types of map areas that are not towns. A static wall is an obstacle: the mini map
	/// draws no town item for it. Its number lies past the town codes of TileDataType.
	/// </summary>
	public enum TileMapMissType
	{
		StaticWall = 255,
	}
}
