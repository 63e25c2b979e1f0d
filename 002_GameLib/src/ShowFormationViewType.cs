/*
 * Internal flag choosing whether a formation view shows User (0) or Enemy (1).
 */
namespace GameLib
{
	internal enum ShowFormationViewType
	{
		User = 0,
		Enemy = 1,
	}
}
