namespace BattleSystem
{
    /// <summary>
    /// 选敌排序方式
    /// </summary>
    public enum ESortStyleType
    {
        Random,             // 随机
        Distance,           // 距离
        HP,                 // 血量
        HPPercent,          // 血量百分比
        HPCost,             // 损失血量
        PhalanxHP,          // 方阵血量
        PhalanxHPPercent,   // 方阵血量百分比
        PhalanxHPCost,      // 方阵损失血量
        PhalanxProperty,    // 方阵属性
        PhalanxBackrow,     // 方阵后排
        PhalanxTroopsCount, // 方阵士兵数
    }
}
