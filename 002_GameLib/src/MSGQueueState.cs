namespace GameLib
{
	/// <summary>
	/// Events raised by MSGQuequeManager with the queue type, SID and Arg of the entry.
	/// </summary>
	public enum MSGQueueState
	{
		QueueAdd,
		QueueChange,
		QueueDel,
		QueueTimerOver,
	}
}
