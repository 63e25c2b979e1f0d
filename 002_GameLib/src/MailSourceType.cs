namespace GameLib
{
	/// <summary>
	/// Where a mail or report comes from, as the server sends it (the second field of a mail).
	/// </summary>
	public enum MailSourceType
	{
		GM = 0,
		GM_One = 1,
		Fight = 2,
		Collection = 3,
		Investigation = 4,
		NullBattleReport = 5,
		Patrol = 6,
		AttackWall = 7,
		TransportSolder = 8,
		Sociaty = 9,
		AttackCity = 10,
		DarkSoulEnd = 11,
		PlatformNotify = 12,
		OfficialPosition = 13,
		Activity = 14,
	}
}
