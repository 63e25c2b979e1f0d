
/*
 * Object categories numbered 0 to 4, with end = 5 equal to their count.
 */
namespace GameLib
{
	public enum ObjectType
	{
		Resource = 0,
		Prop = 1,
		Month_card = 2,
		TownExp = 3,
		MagicCrystal = 4,
		end = 5,
	}
}
