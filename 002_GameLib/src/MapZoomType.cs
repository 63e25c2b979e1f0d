namespace GameLib
{
	/// <summary>
	/// Zoom steps of the map.
	/// </summary>
	public enum MapZoomType
	{
		Small,
		Medium,
		Big,
	}
}
