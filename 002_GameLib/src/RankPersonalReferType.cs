
/*
 * Personal ranking criteria coded in hundreds, with a gap from 300 to 700.
 */
namespace GameLib
{
	public enum RankPersonalReferType
	{
		Feats = 100,
		MaxFightCapacity = 200,
		TotalFightCapacity = 300,
		TotalSoldierCapacity = 700,
		AtkCityHurtValue = 800,
	}
}
