namespace GameLib
{
    /// <summary>
    /// How a city move is paid; the number is the type sent with the move request.
    /// </summary>
    public enum CityMoveType
    {
        None = 0,
        MoveItem = 1,       //定点迁城道具
        AdvMoveItem = 2,    //高级迁城道具
        Rmb = 3,            //钻石
    }
}
