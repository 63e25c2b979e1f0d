
/*
 * Map action codes with fixed, gapped numbers in separate ranges: 1 to 42, 100 to 111, 200, 500 to
 * 503 and 700 to 704. No member equals zero, so default(PlayerMapFunc) has no name. Each int maps
 * to an action only through these exact numbers, so changing one changes what a stored int means.
 */
namespace GameLib
{
	public enum PlayerMapFunc
	{
		GongJi = 1,
		CaiJi = 2,
		ZhengCha = 3,
		ChuZheng = 5,
		XieFang = 6,
		QianCheng = 8,
		ShouCang = 9,
		YunBing = 10,
		JingRuZhuCheng = 11,
		FenXiangZuoBiao = 12,
		ZhuFangZhaoHui = 14,
		ChaKan = 15,
		CaiJiZhaoHui = 16,
		GongJiInteriorChengChi = 17,
		GongJiExternalChengChi = 18,
		ZhuFangChengChi = 19,
		ChengChiZhaohui = 20,
		GongDaZiYuan = 21,
		Patrol = 22,
		DeclareWar = 24,
		GengGaiWaiGuan = 33,
		ChengChiRenWu = 41,
		ChengChiInfo_Check = 42,
		XuanZe_DiTuJianZhu = 100,
		ZhuFang_DiTuJianZhu = 103,
		CuiHui_DiTuJianZhu = 105,
		JingGong_DiTuJianZhu = 106,
		Check_DiTuJianZhu = 107,
		ZhaoHui_DiTuJianZhu = 108,
		QuXiaoCuiHui_DiTuJianZhu = 109,
		/// <summary>
		/// Declared after 109 but valued 102; only the value matters, and 101 and 104 stay unnamed.
		/// </summary>
		Shengji_DiTuJianZhu = 102,
		Rebuild_MapBuilding = 110,
		Repair_MapBuilding = 111,
		JiFei_RoleCity = 200,
		BuDuiChaKan = 500,
		XingJunZhaoHui = 501,
		JiaSu = 502,
		DingWeiQianWang = 503,
		JiJieGongJi = 700,
		JiJieWaiCheng = 701,
		JiJieNeiCheng = 702,
		JiJieChaKan = 703,
		AwalongTownExplain = 704,
	}
}
