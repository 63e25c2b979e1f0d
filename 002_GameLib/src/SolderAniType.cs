/*
 * Animation kinds in two ranges, 1 to 2 and 100 to 102.
 */
namespace GameLib
{
	public enum SolderAniType
	{
		Patrol = 1,
		GotoDrillGround = 2,
		BarracksTrain = 100,
		DrillGround = 101,
		SolderGuard = 102,
	}
}
