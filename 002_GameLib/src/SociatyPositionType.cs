
/*
 * Positions 0 to 9: President, seven numbered vice slots, then Elite and Normal.
 */
namespace GameLib
{
	public enum SociatyPositionType
	{
		President = 0,
		Vice_President1 = 1,
		Vice_President2 = 2,
		Vice_President3 = 3,
		Vice_President4 = 4,
		Vice_President5 = 5,
		Vice_President6 = 6,
		Vice_President7 = 7,
		Elite = 8,
		Normal = 9,
	}
}
