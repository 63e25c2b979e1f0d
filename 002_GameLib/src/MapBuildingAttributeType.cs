namespace GameLib
{
	/// <summary>
	/// Attributes of a town or guild building, each read per level from MapBuildingConfig.
	/// </summary>
	public enum MapBuildingAttributeType
	{
		HP,
		Atk,
		AtkSpeed,
		Defence,
		Area,
		Times,
		CD,
		ForageLimit,
		WoodLimit,
		MineralLimit,
		IronLimit,
		CityDefenceNumLimit,
		CanUsedNum,
		ProductCostTime,
		RebuildCostTime,
		UpgradeTimeCost,
	}
}
