
namespace GameLib
{
	/// <summary>
	/// Frame qualities of an icon as the int ItemPref.SetQuality takes (ItemQuality's numbers).
	/// </summary>
	public static class Icon_Quality
	{
		public const int Blue = (int)ItemQuality.blue;
	}
}
