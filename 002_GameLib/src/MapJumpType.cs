namespace GameLib
{
	/// <summary>
	/// What the map does after jumping to a point.
	/// </summary>
	public enum MapJumpType
	{
		None = 0,
		JustShowSelect,
		OpenMenu,
	}
}
