
/*
 * Two window modes, with Binding as the zero default.
 */
namespace GameLib
{
	public enum PlatfromInfoWindowType
	{
		Binding = 0,
		Switch = 1,
	}
}
