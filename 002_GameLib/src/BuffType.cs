namespace GameLib
{
    /// <summary>
    /// BUFF类型
    /// </summary>
    public enum BuffType
    {
        /// <summary>
        /// 默认无效
        /// </summary>
        None,

        /// <summary>
        /// 增加战斗收益
        /// </summary>
        FightBenefit,

        /// <summary>
        /// 增加资源收益
        /// </summary>
        ResBenefit,

        /// <summary>
        /// 增加王国上限
        /// </summary>
        MonarchBenefit,
    }
}
