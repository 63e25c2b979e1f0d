namespace GameLib
{
	/// <summary>
	/// MagicDragonData.state: the index of the formation the dragon is in, Leave (0) when it is
	/// in none. A dragon out of every formation gives no battle bonuses.
	/// </summary>
	public enum MagicDragonState
	{
		Leave = 0,
	}
}
