namespace GameLib
{
	/// <summary>
	/// Sub state of a queue entry (MSGQueueItemData.SubState).
	/// </summary>
	public enum MSGQueueSubState
	{
	}
}
