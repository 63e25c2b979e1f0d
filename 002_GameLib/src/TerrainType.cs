/*
 * Terrain kinds 1 to 3, with None as the zero default.
 */
namespace GameLib
{
	public enum TerrainType
	{
		None = 0,
		Volcano = 1,
		IceField = 2,
		Grassland = 3,
	}
}
