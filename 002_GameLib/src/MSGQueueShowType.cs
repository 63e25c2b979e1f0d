namespace GameLib
{
	/// <summary>
	/// The groups of idle queues shown in the top task list.
	/// </summary>
	public enum MSGQueueShowType
	{
		InternalAffairs,
		Others,
		Formation,
	}
}
