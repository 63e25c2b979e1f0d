/*
 * Up is 1, and Left, Right and Down follow implicitly as 2, 3 and 4.
 */
namespace GameLib
{
	public enum createRes
	{
		Up = 1,
		Left,
		Right,
		Down
	}
}
