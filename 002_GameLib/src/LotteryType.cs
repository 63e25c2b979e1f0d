namespace GameLib
{
	/// <summary>
	/// Draw kinds; LotteryConfig.type holds the number.
	/// </summary>
	public enum LotteryType
	{
		Hero_CoinLottery = 1,
		Hero_GoldLottery = 2,
		Hero_GoldLottery_High = 3,
		Treasure_CoinLottery = 4,
		Treasure_GoldLottery = 5,
		TimeLimitLottery = 6,
		GuideLottery = 7,
	}
}
