
namespace GameLib
{
	/// <summary>
	/// What the soldier success window shows; its numbers are SoldierSuccessShowWindow's window
	/// types (1 strengthened, 2 awakened, 3 converted).
	/// </summary>
	public enum OpenOper
	{
		UpStar = 1,
		Awake = 2,
		Exchange = 3,
	}
}
