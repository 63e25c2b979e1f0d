namespace GameLib
{
	/// <summary>
	/// Effect of a guild building (MapBuildingConfig.effect).
	/// </summary>
	public enum MapBuildingEffectType
	{
		Tower = 1,
		SocMustere,
		SocArmament,
		PatrolTheCamp,
	}
}
