namespace GameLib
{
	/// <summary>
	/// Side a player took in a map fight, as the server sends it.
	/// </summary>
	public enum MapJionFightState
	{
		Atk = 0,
		Def = 1,
		Other = 2,
	}
}
