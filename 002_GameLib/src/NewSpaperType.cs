
namespace GameLib
{
	/// <summary>
	/// Two kinds: None is the zero default and Mail is 1.
	/// </summary>
	public enum NewSpaperType
	{
		None = 0,
		Mail = 1,
	}
}
