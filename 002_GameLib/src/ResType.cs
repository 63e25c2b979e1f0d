
/*
 * Resource ids all lie in the 90000 block, except Null = 0. The declaration order does not follow
 * numeric order, so reading the list top to bottom is not a reliable way to find free or adjacent
 * ids. For example, Res_MagicDragonExpPool (90018) is declared after Res_SociatyCoin (90107).
 */
namespace GameLib
{
	public enum ResType
	{
		Null = 0,
		Res_SociatyExp = 90000,
		Res_Wood = 90001,
		Res_Iron = 90002,
		Res_Mineral = 90003,
		Res_Forage = 90004,
		Res_Money = 90005,
		Res_Wood_Safe = 90007,
		Res_Iron_Safe = 90008,
		Res_Mineral_Safe = 90009,
		Res_Forage_Safe = 90010,
		Res_SociatyNum = 90016,
		Res_PersonalNum = 90017,
		Res_Rmb = 90101,
		Res_Feats = 90103,
		Res_SociatyContribute = 90104,
		Res_DragonCrystal = 90105,
		Res_SociatyCoin = 90107,
		/// <summary>
		/// Declared after 90107, these three return to 90018 to 90020, just above Res_PersonalNum
		/// 90017.
		/// </summary>
		Res_MagicDragonExpPool = 90018,
		Res_HeroCardExpPool = 90019,
		Res_SociatyTecPoint = 90020,
		Res_Flourish = 90201,
		Res_Pve = 90401,
		Res_Pvp = 90402,
		Res_Exp = 90501,
		Res_VipExp = 90601,
		Res_CityExp = 90801,
		Res_Sense = 90900,
		/// <summary>
		/// Res_HeroCardExp 90108 and Res_MagicDragonExp 90106 sit in the 901xx run, not next to the
		/// other Exp ids.
		/// </summary>
		Res_HeroCardExp = 90108,
		Res_MagicDragonExp = 90106,
	}
}
