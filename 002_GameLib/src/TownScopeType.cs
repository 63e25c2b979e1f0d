/*
 * Town scope kinds 1 to 4, with None as the zero default.
 */
namespace GameLib
{
	public enum TownScopeType
	{
		None = 0,
		ImperialCapital = 1,
		BigCity = 2,
		MediumTown = 3,
		SmallTown = 4,
	}
}
