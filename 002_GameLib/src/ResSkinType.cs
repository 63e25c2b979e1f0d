
/*
 * Skin usage contexts numbered from one; zero has no name.
 */
namespace GameLib
{
	public enum ResSkinType
	{
		Chat = 1,
		MapCity = 2,
	}
}
