/*
 * Two event kinds, numbered 0 and 1.
 */
namespace GameLib
{
	public enum SociatySystemEventEnum
	{
		City_Award_State = 0,
		City_Star_Change = 1,
	}
}
