/*
 * A single member with a non-ASCII identifier, valued 1.
 */
namespace GameLib
{
	public enum UnlockWithType
	{
		队列解锁 = 1,
	}
}
