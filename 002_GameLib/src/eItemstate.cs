/*
 * CAN is 0, and CANNOT and ALREADY follow implicitly as 1 and 2.
 */
namespace GameLib
{
	public enum eItemstate
	{
		CAN = 0,
		CANNOT,
		ALREADY
	}
}
