namespace GameLib
{
	/// <summary>
	/// Operations on a map building.
	/// </summary>
	public enum MapBuildingOperateType
	{
		None = 0,
		Product,
		CancleProduct,
		Rebuild,
		CancleRebuild,
		Repair,
	}
}
