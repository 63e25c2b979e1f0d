/*
 * Sort contexts 0 to 4, with End = 5 equal to their count.
 */
namespace GameLib
{
	public enum UISortType
	{
		NearMapArmy = 0,
		NearMapResource = 1,
		HeroView = 2,
		HeroPiece = 3,
		FormationSelect = 4,
		End = 5,
	}
}
