namespace GameLib
{
    /// <summary>
    /// Values depend on member order, starting at 0.
    /// </summary>
    public enum AdapterType
    {
        /// <summary>
        /// 自动适配
        /// </summary>
        All,
        /// <summary>
        /// 高清
        /// </summary>
        Height,
        /// <summary>
        /// 标清
        /// </summary>
        Width
    }
}
