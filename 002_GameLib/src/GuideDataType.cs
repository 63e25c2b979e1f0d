namespace GameLib
{
	/// <summary>
	/// One-time guide hints, each a bit of the "data" value the server keeps for the player.
	/// </summary>
	public enum GuideDataType
	{
		DEFENCEWALLGARRISION = 1,
		USESHEILDTOKEN = 2,
	}
}
