
/*
 * Resource building ids 2 to 5 and 7; there is no zero member.
 */
namespace GameLib
{
	public enum ResBuildingType
	{
		Sawmill = 2,
		IronMine = 3,
		StonePit = 4,
		CropLand = 5,
		House = 7,
	}
}
