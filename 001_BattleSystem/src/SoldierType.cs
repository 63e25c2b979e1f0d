/*
 * Numbers soldier categories 0 to 5; end = 6 is one past Magic, the last category.
 */
namespace GameLib
{
	public enum SoldierType
	{
		None = 0,
		Defense = 1,
		Attack = 2,
		Assault = 3,
		Shooter = 4,
		Magic = 5,
		end = 6,
	}
}
