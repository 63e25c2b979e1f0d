namespace GameLib
{
    /// <summary>
    /// 下发给客户端的处理消息码
    /// </summary>
    public enum AccountBindingEnum
    {
        /// <summary>
        ///  获取用户信息响应
        /// </summary>
        getUserInfo = 0,
        /// <summary>
        /// 获取绑定信息响应-成功
        /// </summary>
        getBindState_success = 1,

        /// <summary>
        /// 绑定成功
        /// </summary>
        bind_success = 2,

        /// <summary>
        /// 绑定失败
        /// </summary>
        bind_failed = 3,

        /// <summary>
        /// 切换帐号成功
        /// </summary>
        swicth_account_success = 4,

        /// <summary>
        /// 切换帐号失败
        /// </summary>
        swicth_account_failed = 5,
        /// <summary>
        /// 信息变化
        /// </summary>
        Info_Change = 6,
    }
}
