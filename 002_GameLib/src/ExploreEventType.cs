namespace GameLib
{
    /// <summary>
    /// Kind of a map exploration event; ExploreEventConfig.type holds the number.
    /// </summary>
    public enum ExploreEventType
    {
        Other = 0,      //其他
        ZaoYu = 1,      //遭遇
        SunBing = 2,    //损兵
    }
}
