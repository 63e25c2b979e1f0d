
/*
 * Skin unlock conditions 0 to 5, with Default as zero.
 */
namespace GameLib
{
	public enum ResSkinUnclockType
	{
		Default = 0,
		Prop = 1,
		VipLv = 2,
		UserLv = 3,
		Cost = 4,
		Other = 5,
	}
}
