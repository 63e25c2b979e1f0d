namespace GameLib
{
	/// <summary>
	/// Guide action kinds; GuideActionConfig.Action holds the member name.
	/// </summary>
	public enum GudieTypeEnum
	{
		condition,
		clickUIButton,
		clickMapPoint,
		clickBuilding,
		talk,
		move,
		waitTime,
		showGuideMap,
		showGuideBattle,
		showCreateRole,
		hideViewTrans,
		ShowRole,
		aside,
		playOrPauseBattle,
		skillTeaching,
		MapFlyAction,
		silderValue,
		VipValueTipAction,
		CityFightingAction,
		UseHeroAction,
		MonsterAction,
		ShowCityAnimation,
		WaitMarchAction,
		SetMonsterAction,
	}
}
