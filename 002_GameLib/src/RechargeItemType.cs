
/*
 * Recharge item kinds, with Normal as the zero default.
 */
namespace GameLib
{
	public enum RechargeItemType
	{
		Normal = 0,
		Card = 1,
	}
}
