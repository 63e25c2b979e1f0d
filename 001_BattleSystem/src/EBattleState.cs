namespace BattleSystem
{
    /// <summary>
    /// 战斗状态
    /// </summary>
    public enum EBattleState
    {
        None,
        Run,    // 行军
        Fight,  // 交战
    }
}
