
/*
 * No member is zero, so an uninitialized PlayerSex has no named value.
 */
namespace GameLib
{
	public enum PlayerSex
	{
		Male = 1,
		Female = 2,
	}
}
