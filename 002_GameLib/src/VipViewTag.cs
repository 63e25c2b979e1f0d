/*
 * Two VIP view tabs, with Vip as the zero default.
 */
namespace GameLib
{
	public enum VipViewTag
	{
		Vip = 0,
		Recharge = 1,
	}
}
