/*
 * Technology trees numbered 0 to 4 with no gaps.
 */
namespace GameLib
{
	public enum TechnologyTreeType
	{
		ResourceTechnology = 0,
		HeroTechnology = 1,
		SoldierTechnology = 2,
		DevelopmentTechnology = 3,
		CityDefenceTechnology = 4,
	}
}
