namespace GameLib
{
	/// <summary>
	/// Weather of the main city.
	/// </summary>
	public enum MajorCityWeatherState
	{
		Sunshine,
	}
}
