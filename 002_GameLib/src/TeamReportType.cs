
/*
 * Two report modes: Once is zero and Multiy is one.
 */
namespace GameLib
{
	public enum TeamReportType
	{
		Once = 0,
		Multiy = 1,
	}
}
