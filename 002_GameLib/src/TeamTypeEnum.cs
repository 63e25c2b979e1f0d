
namespace GameLib
{
	/// <summary>
	/// Team kinds numbered 0 to 5, with normal as the default.
	/// </summary>
	public enum TeamTypeEnum
	{
		normal = 0,
		mojing = 1,
		AttackDarkSoul = 2,
		SociatyBoos = 3,
		Siege = 4,
		dragonHole = 5,
	}
}
