
namespace GameLib
{
	/// <summary>
	/// Select is zero, so a default TagState equals Select.
	/// </summary>
	public enum TagState
	{
		Select = 0,
		UnSelect = 1,
	}
}
