namespace GameLib
{
	/// <summary>
	/// Level difficulty; a task's go-to value 0 means Normal and anything else Difficulty. end
	/// stands for no difficulty chosen.
	/// </summary>
	public enum LevelDifficultyType
	{
		Normal = 0,
		Difficulty = 1,
		end = 2,
	}
}
