
namespace GameLib
{
	/// <summary>
	/// Quality by colour, numbered as ItemQuality (ItemConfig.quality).
	/// </summary>
	public enum QualityType
	{
		Orange = ItemQuality.orange,
	}
}
