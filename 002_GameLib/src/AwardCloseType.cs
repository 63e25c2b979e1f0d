namespace GameLib
{
    /// <summary>
    /// 领取成功弹出框关闭方式
    /// </summary>
    public enum AwardCloseType
    {
        /// <summary>
        /// 无操作自动关闭
        /// </summary>
        AutoClose,
        /// <summary>
        /// 等待点击关闭按钮
        /// </summary>
        BtnClose
    }
}
