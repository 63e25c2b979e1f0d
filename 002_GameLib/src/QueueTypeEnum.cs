
/*
 * A single queue kind, Building = 1; zero has no name.
 */
namespace GameLib
{
	public enum QueueTypeEnum
	{
		Building = 1,
	}
}
