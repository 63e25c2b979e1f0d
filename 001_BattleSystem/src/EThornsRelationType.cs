namespace BattleSystem
{
    /// <summary>
    /// 反伤目标
    /// </summary>
    public enum EThornsRelationType
    {
        Self,       // 自己
        Single,     // 攻击者
        AllEnemy,   // 所有敌人
    }
}
