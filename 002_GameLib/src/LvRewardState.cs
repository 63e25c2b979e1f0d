namespace GameLib
{
	/// <summary>
	/// State of the next level reward box: claimable, level not reached, or all claimed.
	/// </summary>
	public enum LvRewardState
	{
		NotFinish = 0,
		CanGet = 1,
		FinishAll = 2,
	}
}
