
/*
 * Popup view styles numbered 0 to 3, with Sure as the default.
 */
namespace GameLib
{
	public enum PopView_Type
	{
		Sure = 0,
		Confirm = 1,
		Float = 2,
		Cost = 3,
	}
}
