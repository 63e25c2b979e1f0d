namespace GameLib
{
	/// <summary>
	/// Values of MailData.AttachmentState: 1 is an attachment not yet taken.
	/// </summary>
	public static class MailAttachmentState
	{
		public const int UnTake = 1;
	}
}
