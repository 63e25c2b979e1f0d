namespace GameLib
{
    /// <summary>
    /// Values run from 0 for QingTong to 5 for ChuanQi in member order. Reordering members changes
    /// what each stored number means.
    /// </summary>
    public enum AwardBoxQuelity
    {
        /// <summary>
        /// 铜棋盒子
        /// </summary>
        QingTong,
        /// <summary>
        /// 银棋盒子
        /// </summary>
        BaiYin,
        /// <summary>
        /// 金棋盒子
        /// </summary>
        HuangJin,
        /// <summary>
        /// 白金棋盒子
        /// </summary>
        BoJin,
        /// <summary>
        /// 钻石棋盒子
        /// </summary>
        ShiShi,
        /// <summary>
        /// 传奇棋盒子
        /// </summary>
        ChuanQi

    }
}
