
namespace GameLib
{
	/// <summary>
	/// Award box states 0 to 2, with CanTGetAward as the default.
	/// </summary>
	public enum TaskAwardBoxState
	{
		CanTGetAward = 0,
		CanGetAward = 1,
		HasGetAward = 2,
	}
}
