/*
 * Formation animation kinds: None is zero, then five Take variants numbered 1 to 5.
 */
namespace GameLib
{
	public enum ShowFormationAnimationType
	{
		None = 0,
		TakeLD = 1,
		TakeLU = 2,
		TakeRD = 3,
		TakeRU = 4,
		TakeXR = 5,
	}
}
