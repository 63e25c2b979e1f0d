
/*
 * Quick queue kinds numbered 0 to 3 with no gaps.
 */
namespace GameLib
{
	public enum QuickQueueType
	{
		Building = 0,
		Military = 1,
		Formation = 2,
		Tech = 3,
	}
}
