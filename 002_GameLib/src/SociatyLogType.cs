/*
 * Log categories 1 to 5; zero has no named member.
 */
namespace GameLib
{
	public enum SociatyLogType
	{
		Annoucement = 1,
		CityFight = 2,
		Task = 3,
		CityDonate = 4,
		Other = 5,
	}
}
