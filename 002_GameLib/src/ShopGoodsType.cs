
/*
 * Shop goods filters 0 to 4, with All as the zero default.
 */
namespace GameLib
{
	public enum ShopGoodsType
	{
		All = 0,
		Res = 1,
		War = 2,
		Oth = 3,
		Buff = 4,
	}
}
