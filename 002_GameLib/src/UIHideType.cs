/*
 * Values are implicit: None is 0 and HidePreAll is 1.
 */
namespace GameLib
{
	public enum UIHideType
	{
		None,
		HidePreAll,
	}
}
