namespace BattleSystem
{
    /// <summary>
    /// 反伤触发条件
    /// </summary>
    public enum EThornsConditionType
    {
        BeAttack,   // 被普攻
        BeHurt,     // 受到伤害
    }
}
