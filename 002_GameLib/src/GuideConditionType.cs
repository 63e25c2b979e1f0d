namespace GameLib
{
	/// <summary>
	/// Condition kinds of a guide condition action; the first parameter holds the member name.
	/// </summary>
	public enum GuideConditionType
	{
		CheckRole,
		CheckRoleTheBattle,
		CheckStory,
		CheckLongSkill,
		CheckBattleEnd,
		CheckRoot,
	}
}
