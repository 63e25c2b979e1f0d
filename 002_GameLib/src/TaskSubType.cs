namespace GameLib
{
	/// <summary>
	/// Task condition codes 1 to 35, then 100, 200, and 300 to 312. No member is zero, so an
	/// uninitialized TaskSubType has no name.
	/// </summary>
	public enum TaskSubType
	{
		AchieveLordLV = 1,
		AchieveVIPLV = 2,
		PassDuplicate = 3,
		PassTypeDuplicate = 4,
		AchieveBuildingLV = 5,
		AchieveBuildingFunctionLV = 6,
		HeroStageAchieveNum = 7,
		HeroLVAchieveNum = 8,
		EquipStrenthAchieveNum = 9,
		TakeCardAchieveNum = 10,
		FeteAchieveNum = 11,
		BarrackEmployNum = 12,
		InvalidsTreatNum = 13,
		OfficialAchieveLevel = 14,
		SociatyDonateTime = 15,
		BarrackEmployTotalNum = 16,
		BarrackEmployOnceNum = 17,
		InvalidsTreatTotalNum = 18,
		InvalidsTreatOnceNum = 19,
		AttackMonsterSuccessCount = 20,
		CaptureResPointCount = 21,
		GrabOtherPlayerCount = 22,
		/// <summary>
		/// The value 24 follows 22, so no member has the value 23.
		/// </summary>
		SociatyShopButCount = 24,
		SociatyDuplicateCount = 25,
		ResBuildingReachLVCount = 26,
		InformationHeroWearNeedQualityEquipReachCount = 27,
		InformationHeroWearNeedLVEquipReachCount = 28,
		FormationFightCapacityReachCount = 29,
		PassChapter = 30,
		TechnologyReachLVCount = 31,
		DefenceReachLVCount = 32,
		/// <summary>
		/// The value 35 follows 32, so 33 and 34 have no member.
		/// </summary>
		FormationSoldierCapacityReachCount = 35,
		/// <summary>
		/// 100 and 200 stand alone; a new run then starts at 300 and continues to 312.
		/// </summary>
		ActiveTask = 100,
		OfflineTask = 200,
		AllCountTask = 300,
		AttackMagicDragonHole = 301,
		MagicDragonNum = 302,
		OffcialResNumWithLv = 303,
		MagicDragonNumWithStar = 304,
		HeroStarNum = 305,
		SoliderNumWithLv = 306,
		SoliderAwakeNum = 307,
		EquipStageNum = 308,
		BindingAccount = 309,
		SociatyCreatOrJoin = 310,
		HeroUpStarTimes = 311,
		LvRewardBox = 312,
	}
}
