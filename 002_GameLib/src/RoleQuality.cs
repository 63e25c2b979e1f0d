namespace GameLib
{
	/// <summary>
	/// Hero quality steps, from gray up to the three god steps; each colour has several steps.
	/// </summary>
	public enum RoleQuality
	{
		GRAY = 1,
		WIRSTGREEN = 2,
		FRISTGREEN = 3,
		SCENDGREEN = 4,
		THIRDGREEN = 5,
		FRISTBLUE = 6,
		SCENDBLUE = 7,
		THIRDBLUE = 8,
		FOURTHBLUE = 9,
		FRISTPURPLE = 10,
		SCENDPURPLE = 11,
		THIRDPURPLE = 12,
		FOURTHPURPLE = 13,
		FIRTCHAMPIONS = 14,
		SCENDCHAMPIONS = 15,
		FRISTORANGE = 16,
		SCENDORANGE = 17,
		THIRDORANGE = 18,
		FOURTHORANGE = 19,
		FRISTGOD = 20,
		SCENDGOD = 21,
		THIRDGOD = 22,
	}
}
