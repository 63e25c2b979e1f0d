namespace GameLib
{
    /// <summary>
    /// Both fields are raw strings, and callers parse value.
    /// </summary>
    public class GlobalConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 值
        /// </summary>
        public readonly string value;
        /// <summary>
        /// 目的
        /// </summary>
        public readonly string desc;
    }
}
