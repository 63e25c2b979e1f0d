namespace GameLib
{
	/// <summary>
	/// Layers of the map that take their own night tint.
	/// </summary>
	public enum MapNightGrayLevel
	{
		BackGround,
		PlayerCity,
		MapCity,
		MapBuilding,
		MapRes,
		MapMonster,
		BirdAndCloud,
	}
}
