
/*
 * Purchase categories 1 to 3, with None as the zero default.
 */
namespace GameLib
{
	public enum PurchaseType
	{
		None = 0,
		Pve = 1,
		Pvp = 2,
		Flourish = 3,
	}
}
