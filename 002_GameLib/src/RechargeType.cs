
/*
 * Recharge kinds numbered 0 to 2 with no gaps.
 */
namespace GameLib
{
	public enum RechargeType
	{
		LimitLiBao = 0,
		MonthCard = 1,
		LimitLiBaoYuanZhu = 2,
	}
}
