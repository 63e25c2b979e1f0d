namespace GameLib
{
	/// <summary>
	/// What a map tile holds, as the server sends it (the first field of a tile's info).
	/// </summary>
	public enum MapInfoType
	{
		None = 0,
		role_show = 1,
		resource = 2,
		monster = 3,
		mapcity = 4,
		monsterBoss = 5,
		TeamBoss = 6,
		TownBuilding = 7,
		empty = 8,
		SociatyBuilding = 10,
	}
}
