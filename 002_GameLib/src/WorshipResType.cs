
/*
 * Resource ids 122001 to 122004; no member is zero, so the default value has no name.
 */
namespace GameLib
{
	public enum WorshipResType
	{
		Forage = 122001,
		Wood = 122002,
		Mineral = 122003,
		Iron = 122004,
	}
}
