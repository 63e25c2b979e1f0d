namespace GameLib
{
	/// <summary>
	/// Game languages by ISO 639-1 code. The number is the LangConfig id and the name is
	/// SelectLangConfig.LangType.
	/// </summary>
	public enum ISOLanguage
	{
		en = 1,
		zh = 2,
		ar = 3,
	}
}
