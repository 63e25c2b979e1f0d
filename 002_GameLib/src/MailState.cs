namespace GameLib
{
	/// <summary>
	/// Values of MailData.State: 0 is unread, anything else read.
	/// </summary>
	public static class MailState
	{
		public const int UnRead = 0;
	}
}
