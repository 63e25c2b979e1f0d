namespace BattleSystem
{
    /// <summary>
    /// 战场场景类型 (BattleConfig.sceneTypes)
    /// </summary>
    public enum ESecenType
    {
        None,
    }
}
