namespace GameLib
{
	/// <summary>
	/// How a looping tip list plays: HeroView shows the tips in order, Random picks them at random.
	/// </summary>
	public enum LoopTipType
	{
		Random = 0,
		HeroView = 1,
	}
}
