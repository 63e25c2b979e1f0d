
/*
 * Panel ids numbered 1 to 27 with no gaps. No member is zero, so default(ShowPanelType) has no
 * name, and a zero read from data will not match any panel.
 */
namespace GameLib
{
	public enum ShowPanelType
	{
		MeiRiDengLv1 = 1,
		ZhuXianFuBen = 2,
		ZhuangBeiQiangHua = 3,
		MeiRiDengLv2 = 4,
		JinJiChang = 5,
		DuoBao = 6,
		MeiRiDengLv3 = 7,
		TongTianTa1 = 8,
		ZhuangBeiJinJie = 9,
		MeiRiDengLv4 = 10,
		WuJangXingJi = 11,
		ZhengTaoPanJun = 12,
		MeiRiDengLv5 = 13,
		JuQingFuBen = 14,
		ShangDianShuaXin = 15,
		MeiRiDengLv6 = 16,
		TongTianTa2 = 17,
		BaoWuJingLian = 18,
		MeiRiDengLv7 = 19,
		ZhanLiTuPo = 20,
		DegnJiTuPo = 21,
		ZheKouQiangGou = 22,
		Gather = 23,
		Collect = 24,
		Venery = 25,
		KillNum = 26,
		Other = 27,
	}
}
