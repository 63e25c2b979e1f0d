namespace GameLib
{
    /// <summary>
    /// How marching troops are drawn on the map.
    /// </summary>
    public enum ETroopsHide
    {
        Horse,  //显示部队
        Image,  //只显示图标
    }
}
