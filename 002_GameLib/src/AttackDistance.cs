namespace GameLib
{
    /// <summary>
    /// 战斗距离类型
    /// </summary>
    public enum AttackDistance
    {
        /// <summary>
        /// 近距离
        /// </summary>
        Near,
        /// <summary>
        /// 远距离
        /// </summary>
        Far,
        /// <summary>
        /// 龙
        /// </summary>
        Dragon,
    }
}
