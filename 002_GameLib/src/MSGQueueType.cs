namespace GameLib
{
	/// <summary>
	/// Kinds of timed queue entries. The server sends the type as a number (1 for a building
	/// upgrade); the function queues of a building use that building's SID as their value, so a
	/// building SID and its queue type convert into each other.
	/// </summary>
	public enum MSGQueueType
	{
		All = 0,
		BuildingUpgrade = 1,
		BuildingDismantle = 2,
		BuildingTempQueue = 3,
		Formation = 4,
		OtherArmyState = 5,
		OtherServerOtherArmyState = 6,
		Buff = 7,
		Protect = 8,
		Shop = 9,
		PixieHouse = 10,
		LookBrid = 11,
		GivingUpCity = 12,
		MapCityState = 13,
		MapCityRefreshArmy = 14,
		MapBuidingState = 15,
		CityPatrolEventRefresh = 16,
		DailyTaskRefresh = 17,
		DarkSoulArmy = 18,
		TownBowTower = 19,
		TownCityDefence = 20,
		TradeDockAwardBox = 21,
		Technology = (int)BuildingSID.TechnologyAcademy,
		Barrack = (int)BuildingSID.Barrack,
		Invalides = (int)BuildingSID.Invalides,
		DefensiveWall = (int)BuildingSID.DefensiveWall,
	}
}
