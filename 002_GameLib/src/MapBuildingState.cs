namespace GameLib
{
	/// <summary>
	/// State of a building on the map, as the server sends it. Idle is a standing building with no timed work.
	/// </summary>
	public enum MapBuildingState
	{
		None = 0,
		Idle = 1,
		Building = 2,
		Upgrading = 3,
		Repairing = 4,
		Rebuilding = 5,
		Destorying = 6,
		Destroyed = 7,
		Atk = 8,
		CD = 9,
	}
}
