namespace GameLib
{
    /// <summary>
    /// What a floating tip shows.
    /// </summary>
    public enum FloatTipType
    {
        Text,   //文字
        Item,   //道具
        Attr,   //属性
    }
}
