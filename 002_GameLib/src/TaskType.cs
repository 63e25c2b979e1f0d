/*
 * Task kinds 0 to 5, plus FirstWeekActiveTask, which stands apart at 1000.
 */
namespace GameLib
{
	public enum TaskType
	{
		MainTask = 0,
		ActiveTask = 1,
		SociatyTask = 2,
		City = 3,
		ActiveRandomTask = 4,
		KnightGloryTask = 5,
		FirstWeekActiveTask = 1000,
	}
}
