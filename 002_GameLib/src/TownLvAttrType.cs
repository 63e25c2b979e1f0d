/*
 * Town level attribute kinds numbered 0 to 8 with no gaps.
 */
namespace GameLib
{
	public enum TownLvAttrType
	{
		Exp = 0,
		InsideWallHp = 1,
		OutsideWallHp = 2,
		NpcSingleFightValue = 3,
		BarracksCapacity = 4,
		DefenceLimitNum = 5,
		PatrolLimitNum = 6,
		PatrolExpPerHour = 7,
		GuardSize = 8,
	}
}
