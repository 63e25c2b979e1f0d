namespace GameLib
{
	/// <summary>
	/// Position of a cell inside a building's square area, used to pick the edge image.
	/// </summary>
	public enum MapBuildingTileAreaType
	{
		Middle,
		Piont,
		Top,
		RightTop,
		Right,
		RightDown,
		Down,
		LeftDown,
		Left,
		LeftTop,
	}
}
