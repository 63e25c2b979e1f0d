namespace GameLib
{
	/// <summary>
	/// Quality of a map monster (MapMonsterConfig.quality).
	/// </summary>
	public enum MapMonsterQuality
	{
		Normal = 0,
		Elite,
	}
}
