namespace GameLib
{
	/// <summary>
	/// Two task change events, numbered 0 and 1.
	/// </summary>
	public enum TaskChangeEvent
	{
		RefreshView = 0,
		RefreshTaskModel = 1,
	}
}
