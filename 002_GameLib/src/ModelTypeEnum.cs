namespace GameLib
{
	/// <summary>
	/// Kind of object a story CreatGameObj action creates (its ModelType value).
	/// </summary>
	public enum ModelTypeEnum
	{
		NPC,
		GAMEOBJ,
		SCENE,
		EFFECT,
		FULLSCREEN_EFFECT,
	}
}
