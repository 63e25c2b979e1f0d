/*
 * View kinds 0 to 2, with end = 3 equal to their count.
 */
namespace GameLib
{
	public enum UIViewType
	{
		StageWindow = 0,
		Window = 1,
		TopWindow = 2,
		end = 3,
	}
}
