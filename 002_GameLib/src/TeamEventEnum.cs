
/*
 * Team event kinds numbered 0 to 5 with no gaps.
 */
namespace GameLib
{
	public enum TeamEventEnum
	{
		Team_Change = 0,
		Team_Disbanded = 1,
		Team_State = 2,
		Team_Refresh = 3,
		Team_Add = 4,
		Team_Leave = 5,
	}
}
