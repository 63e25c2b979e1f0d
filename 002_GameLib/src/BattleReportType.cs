namespace GameLib
{
    /// <summary>
    /// 战报类型
    /// </summary>
    public enum BattleReportType
    {
        /// <summary>
        /// 战斗类型
        /// </summary>
        Battle,
        /// <summary>
        /// 采集回复
        /// </summary>
        Collection,
        /// <summary>
        /// 空
        /// </summary>
        Null,
        /// <summary>
        /// 抄家
        /// </summary>
        Investigation,
        /// <summary>
        /// 驻守
        /// </summary>
        Garrision,
        /// <summary>
        /// 掠夺
        /// </summary>
        LookFor,

        /// <summary>
        /// Has value 6, taken by position after LookFor.
        /// </summary>
        TransportSolder //运兵
    }
}
