namespace GameLib
{
	/// <summary>
	/// Kind of map monster (MapMonsterConfig.type).
	/// </summary>
	public enum MapMonsterType
	{
		GongHuiShengJie = 1,
		MoJingBoss,
		DarkSoulArmyBoss,
	}
}
