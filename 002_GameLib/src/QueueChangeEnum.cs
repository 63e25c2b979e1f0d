
/*
 * Queue change direction: Add is zero and Del is one.
 */
namespace GameLib
{
	public enum QueueChangeEnum
	{
		Add = 0,
		Del = 1,
	}
}
