namespace GameLib
{
    //兵营征兵状态 0.空闲  1.征兵中 2.征兵完成
    public enum BarrackRecruitType
    {
        /// <summary>
        /// 0.空闲
        /// </summary>
        Idel = 0, 

        /// <summary>
        /// 1.征兵中
        /// </summary>
        InRecruit = 1,

        /// <summary>
        /// 2.征兵完成
        /// </summary>
        WaitHavest = 2

    }
}
