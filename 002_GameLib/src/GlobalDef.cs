/*
 * Gives each global setting its row id, 1 to 34 with no gaps. A value is read by its id, so
 * renumbering a member makes it read another row.
 */
namespace GameLib
{
	/// <summary>
	/// Ids of GlobalConfig rows read through GameUtils.GetGlobalDef.
	/// </summary>
	public enum GlobalDef
	{
		Bag_MaxCount = 1,
		Pve_Max = 2,
		Advance_CityMoveCost = 3,
		ChangeNickInterval = 4,
		ChangeNickNameCost = 5,
		FormationBaseSpeed = 6,
		PveFormationSpeed = 7,
		MapNorSize = 8,
		MapCityModeLimitSize = 9,
		MapCloudMoveSpeed = 10,
		MapBridMoveSpeed = 11,
		MapArmyShowCount = 12,
		MapArmyShowDis = 13,
		FightCoefficient1 = 14,
		FightCoefficient2 = 15,
		FightCoefficient3 = 16,
		BearLoadInCoefficient = 17,
		TransportSolderLoad = 18,
		EagleTowerBaseSpeed = 19,
		SpyOnCost = 20,
		GarrisonNPCID = 21,
		SolderDrillGroundType = 22,
		SolderRandomType = 23,
		Lottery_AwardInternal = 24,
		RankModelRefreshTimes = 25,
		Task_HangUpTaskRefreshTime = 26,
		DuplicateRanLvLimit = 27,
		DragonHoleDeBlock = 28,
		BindAward = 29,
		FlyShipTime = 30,
		AvalongTownIconInfo = 31,
		AthleticeSkyPath = 32,
		DefalutGoBattleSkyPath = 33,
		MagicDragonHoleSkyPath = 34,
	}
}
