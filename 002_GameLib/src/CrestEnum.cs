namespace GameLib
{
    /// <summary>
    /// Kind of a dragon crest draw.
    /// </summary>
    public enum CrestEnum
    {
        Free,       //免费
        Normal,     //普通
        Crest,      //纹章
    }
}
