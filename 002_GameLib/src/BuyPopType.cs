namespace GameLib
{
    /// <summary>
    /// Which shop a buy pop-up buys from; the pop-up picks the currency and request by it.
    /// </summary>
    public enum BuyPopType
    {
        Normal,         //普通道具购买
        Mall,           //商城
        ArmyGroup,      //军团商店
        TownSpecialty,  //城池特产
        MagicDragon,    //魔龙商店
    }
}
