namespace GameLib
{
	/// <summary>
	/// Drawing effect of a caption's text: plain, shadowed or outlined (story configs give the
	/// number).
	/// </summary>
	public enum LabelEffect
	{
		None = 0,
		Shadow = 1,
		Outline = 2,
	}
}
