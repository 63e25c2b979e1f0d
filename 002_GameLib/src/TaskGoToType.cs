
namespace GameLib
{
	/// <summary>
	/// Task jump targets 0 to 26, with Null as zero. The values are not in declaration order.
	/// </summary>
	public enum TaskGoToType
	{
		Null = 0,
		Building = 1,
		BuildingUpgrade = 2,
		BuildingFunction = 3,
		Duplicate = 4,
		AssignDuplicate = 5,
		/// <summary>
		/// Valued 15 but declared between 5 and 6; 14 and 16 are declared later.
		/// </summary>
		CurrentDuplicate = 15,
		Hero = 6,
		VIP = 7,
		SociatyTech = 8,
		SociatyShop = 9,
		AnyResBuildingLVLessThan = 10,
		AnyResBuildingCanUnlock = 11,
		AnyBuildingCanUpgrade = 12,
		MapView = 13,
		MainRoadMid = 14,
		MapViewMonster = 16,
		MapGroupOccupyTown = 17,
		MapViewResByLV = 18,
		MapViewResByResType = 19,
		MapViewMagicDragonHole = 20,
		Account_Binding = 21,
		MagicDragon = 22,
		SociatyContribute = 23,
		MainShop = 24,
		LvAwardBox = 25,
		MapOpenSearch = 26,
	}
}
