namespace GameLib
{
	/// <summary>
	/// Direction of a march line: sector 1 to 16 of MathUtils.GetMapArmyDirectionRow, clockwise from the right with the y axis up; also the row of the march sprite sheet.
	/// </summary>
	public enum MapLineDirection
	{
		Right = 1,
		BottomRight,
		BottomRight2,
		BottomRight3,
		Bottom,
		BottomLeft,
		BottomLeft2,
		BottomLeft3,
		Left,
		TopLeft,
		TopLeft2,
		TopLeft3,
		Top,
		TopRight,
		TopRight2,
		TopRight3,
	}
}
