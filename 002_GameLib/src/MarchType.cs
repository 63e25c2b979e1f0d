namespace GameLib
{
	/// <summary>
	/// How a march moves. No kind has the value 0.
	/// </summary>
	public enum MarchType
	{
		Common = 1,
		JiJie = 2,
		LiaoDuan = 3,
	}
}
