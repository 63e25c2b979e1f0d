namespace GameLib
{
	/// <summary>
	/// What pays for a draw.
	/// </summary>
	public enum LotteryCost
	{
		None = 0,
		FreeTime = 1,
		Item = 2,
		Coin = 3,
		Gold = 4,
	}
}
