
/*
 * Popup kinds, with NONE as the zero default value.
 */
namespace GameLib
{
	public enum POP_TYPE
	{
		NONE = 0,
		ExchangeActivity = 1,
		BazaarRefresh = 2,
		RmbCharge = 3,
		RmbUse = 4,
	}
}
