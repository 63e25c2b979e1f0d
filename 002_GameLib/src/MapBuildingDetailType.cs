namespace GameLib
{
	/// <summary>
	/// Detail type of a map building (MapBuildingConfig.townBuildingType).
	/// </summary>
	public enum MapBuildingDetailType
	{
		JuMa = 1,
		Bower,
		DefenseFence,
		LowBowTower,
		NormalBowTower,
		AdvancedBowTower,
		MagicBowTower,
		Storage,
		destroyerBuilding,
	}
}
