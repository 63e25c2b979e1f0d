namespace GameLib
{
	/// <summary>
	/// Source of a marquee message.
	/// </summary>
	public enum MarqueeType
	{
		System,
		Player,
	}
}
