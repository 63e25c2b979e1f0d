/*
 * Event codes declared in descending order 3, 2, 1; zero has no name.
 */
namespace GameLib
{
	public enum TownEventType
	{
		BelongChange = 3,
		LVChange = 2,
		AbandonChange = 1,
	}
}
