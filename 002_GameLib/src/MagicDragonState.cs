namespace GameLib
{
	/// <summary>
	/// State of a magic dragon as the server sends it.
	/// </summary>
	public enum MagicDragonState
	{
		Leave = 1,
	}
}
