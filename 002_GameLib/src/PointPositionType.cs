/*
 * On-screen or off-screen position, with end = 2 equal to the count.
 */
namespace GameLib
{
	public enum PointPositionType
	{
		InScreen = 0,
		OutScreen = 1,
		end = 2,
	}
}
