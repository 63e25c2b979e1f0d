namespace GameLib
{
	/// <summary>
	/// Why a team is left or removed.
	/// </summary>
	public enum LeaveType
	{
		Leave_01 = 1,
		Leave_03 = 3,
		Leave_04 = 4,
	}
}
