namespace GameLib
{
	/// <summary>
	/// State of a map town, as the server sends it. MapTileTownData folds the fight phases into Fighting and state7 into Normalcy.
	/// </summary>
	public enum MapCityState
	{
		Normalcy = 0,
		Protect = 1,
		Fighting = 2,
		Fighting2 = 3,
		WallAtk = 4,
		EarlyFinish = 5,
		FightFinish = 6,
		state7 = 7,
	}
}
