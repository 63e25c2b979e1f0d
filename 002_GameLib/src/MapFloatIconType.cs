namespace GameLib
{
	/// <summary>
	/// Colour of a map floating icon.
	/// </summary>
	public enum MapFloatIconType
	{
		Blue,
		Red,
		Green,
		Yellow,
	}
}
