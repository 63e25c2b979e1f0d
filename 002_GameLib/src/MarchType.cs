namespace GameLib
{
	/// <summary>
	/// How a march moves. Common is the default.
	/// </summary>
	public enum MarchType
	{
		Common = 0,
		JiJie,
		LiaoDuan,
	}
}
