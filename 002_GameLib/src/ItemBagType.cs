namespace GameLib
{
	/// <summary>
	/// Bag kinds, named as the server names them. BagManager keeps one bag per member and indexes
	/// them by value, so the values run 0..n-1 without gaps; the bag window shows the tabs in this
	/// order (items, debris, material, equipment).
	/// </summary>
	public enum ItemBagType
	{
		card = 0,
		goods = 1,
		part = 2,
		material = 3,
		equipment = 4,
		end = 5,
	}
}
