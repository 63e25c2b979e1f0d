
/*
 * Tile rendering methods numbered 0 to 2 with no gaps.
 */
namespace GameLib
{
	public enum TileShowType
	{
		SpriteRender = 0,
		QuadAtlasSprite = 1,
		QuadTexture = 2,
	}
}
