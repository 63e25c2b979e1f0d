namespace GameLib
{
	/// <summary>
	/// What the troops on a march line are doing.
	/// </summary>
	public enum MapLinePlayerState
	{
		Move,
		Attack,
	}
}
