
namespace GameLib
{
	/// <summary>
	/// Task progress states 0 to 2, with UnFinish as the default.
	/// </summary>
	public enum TaskState
	{
		UnFinish = 0,
		FinishButNotAward = 1,
		FinishAndGetAward = 2,
	}
}
