
/*
 * Ways of opening formation selection, numbered from zero with no gaps.
 */
namespace GameLib
{
	public enum OpenSelectFormationType
	{
		GoToBattle = 0,
		VisitRecall = 1,
		ShowPosVisitRecall = 2,
		JiJie = 3,
		TransportSolder = 4,
	}
}
