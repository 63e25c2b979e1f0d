namespace GameLib
{
	/// <summary>
	/// Events of the march lines (LineManager).
	/// </summary>
	public enum MapLineEventType
	{
		CreateLine,
		UpdateMapArmyData,
		DestroyLine,
		CreateTroopItem,
		TroopItemArrive,
		TroopItemGoToPos,
		SetTroopItemState,
	}
}
