namespace GameLib
{
	/// <summary>
	/// The mailbox tab a mail belongs to. The values are the tab indexes (0 report, 1 system,
	/// 2 guild) and end is the tab count.
	/// </summary>
	public enum MailType
	{
		BattleReport = 0,
		System = 1,
		Normal = 2,
		end = 3,
	}
}
