/*
 * Visible only inside its assembly; targets numbered 1 to 3, with zero unnamed.
 */
namespace GameLib
{
	internal enum SendTarget
	{
		President = 1,
		Vice_President = 2,
		All = 3,
	}
}
