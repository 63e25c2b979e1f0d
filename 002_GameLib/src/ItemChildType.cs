namespace GameLib
{
	/// <summary>
	/// Item kinds within a bag (ItemConfig.childType; the server names them by member name).
	/// Parts are 6 and 7, Mall buff items 100.
	/// </summary>
	public enum ItemChildType
	{
		error_mod = 0,
		recovery_goods = 1,
		box_goods = 2,
		box_Res = 3,
		speed_item = 4,
		protect_goods = 5,
		equipment_part = 6,
		card_part = 7,
		magicDragon_part = 8,
		city_move = 9,
		adv_city_move = 10,
		trumpet = 11,
		lock_Box = 12,
		lock_Box_Key = 13,
		lv_Lock_Box = 14,
		level_box_goods = 15,
		barracks_goods = 16,
		skin_goods = 17,
		temp_queue_goods = 18,
		market_refresh = 19,
		army_speedup = 20,
		army_callback = 21,
		teamArmy_speedup = 22,
		Lottery_Goods = 23,
		activity_box = 24,
		activity_prop = 25,
		res_issuance = 26,
		revenge = 27,
		plunderShield = 28,
		plunderReduce = 29,
		PalaceTreasure_Coin = 30,
		buff_goods = 100,
		buff_goods_res = 101,
	}
}
