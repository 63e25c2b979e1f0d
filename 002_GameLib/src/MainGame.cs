namespace GameLib
{
	/// <summary>
	/// Events of the main city scene.
	/// </summary>
	public enum MainGame
	{
		GotoBuilding,
		GotoBuilding_BuildingUpgradeView,
		Harvest,
		OneKeyShowHarvestFly,
		OpenCircleFunctionn,
	}
}
