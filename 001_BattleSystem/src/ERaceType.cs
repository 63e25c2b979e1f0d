namespace BattleSystem
{
    /// <summary>
    /// 种族类型
    /// </summary>
    public enum ERaceType
    {
        None,
    }
}
