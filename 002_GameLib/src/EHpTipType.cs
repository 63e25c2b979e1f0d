namespace GameLib
{
    /// <summary>
    /// How a floating hp number in battle is drawn.
    /// </summary>
    public enum EHpTipType
    {
        Normal,     //普通伤害
        Crit,       //暴击
        Miss,       //闪避
        Heal,       //治疗
    }
}
