namespace BattleSystem
{
    /// <summary>
    /// 计谋施放方式
    /// </summary>
    public enum ELoongCastType
    {
        Default,        // 按兵种或排序自动选目标
        Drag,           // 拖拽到目标位置施放
        FirstMiddle,    // 施放在敌方最前沿的中线
    }
}
