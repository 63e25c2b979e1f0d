
/*
 * Ship flight phases 1 to 3; zero has no member.
 */
namespace GameLib
{
	public enum ShipFlyType
	{
		depart = 1,
		outside = 2,
		getback = 3,
	}
}
