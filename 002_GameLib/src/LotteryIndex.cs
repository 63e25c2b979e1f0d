namespace GameLib
{
	/// <summary>
	/// The draw index sent to the server with a draw request.
	/// </summary>
	public enum LotteryIndex
	{
		Free = 0,
		ItemOnce = 1,
		ResOnce = 2,
		ResTenTimes = 3,
	}
}
