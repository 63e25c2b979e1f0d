/*
 * War button actions numbered 0 to 6 with no gaps.
 */
namespace GameLib
{
	public enum WarBtnTypeEnum
	{
		Goto = 0,
		Speed = 1,
		Back = 2,
		Change = 3,
		OneKeyForce = 4,
		ZhuFang = 5,
		CheFang = 6,
	}
}
