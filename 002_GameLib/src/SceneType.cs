
/*
 * Scene kinds 1 to 3, with None as the zero default.
 */
namespace GameLib
{
	public enum SceneType
	{
		None = 0,
		MainGame = 1,
		MapView = 2,
		Battle = 3,
	}
}
