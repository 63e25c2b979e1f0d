namespace BattleSystem
{
    /// <summary>
    /// 暴击状态 of a damage: Normal rolls for the crit.
    /// </summary>
    public enum ECritStatus
    {
        Normal,
        CannotCrit, // 必不暴击
        SureCrit,   // 必定暴击
    }
}
