
namespace GameLib
{
	/// <summary>
	/// Two user-search operations, with ShowUserData as the zero default.
	/// </summary>
	public enum SearchUserOp
	{
		ShowUserData = 0,
		CallBackUserData = 1,
	}
}
