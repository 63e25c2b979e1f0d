namespace GameLib
{
	/// <summary>
	/// A level's (or guild level's) state: passed, open to play, or still closed.
	/// </summary>
	public enum LevelState
	{
		Closed = 0,
		Open = 1,
		Passed = 2,
	}
}
