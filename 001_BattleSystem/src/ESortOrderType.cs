namespace BattleSystem
{
    /// <summary>
    /// 排序顺序
    /// </summary>
    public enum ESortOrderType
    {
        Ascending,  // 从低到高
        Descending, // 从高到低
    }
}
