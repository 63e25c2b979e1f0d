
/*
 * Teammate states 0 to 3, with JiJieZhong as the default.
 */
namespace GameLib
{
	public enum TeammateState
	{
		JiJieZhong = 0,
		YiJiJie = 1,
		XingJunZhong = 2,
		ToPlace = 3,
	}
}
