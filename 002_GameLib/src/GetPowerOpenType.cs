namespace GameLib
{
	/// <summary>
	/// State of a stamina hand-out: none, not open yet, open and taken, open and not taken.
	/// </summary>
	public enum GetPowerOpenType
	{
		Null = 0,
		UnOpen = 1,
		OpenHasGet = 2,
		OpenNotGet = 3,
	}
}
