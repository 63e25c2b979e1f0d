namespace GameLib
{
	/// <summary>
	/// Item quality (ItemConfig.quality); gray, the lowest, is 1.
	/// </summary>
	public enum ItemQuality
	{
		gray = 1,
		green = 2,
		blue = 3,
		purple = 4,
		orange = 5,
		red = 6,
	}
}
