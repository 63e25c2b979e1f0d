namespace GameLib
{
    /// <summary>
    /// 世界广播(小喇叭)信息配置信息
    /// </summary>
    public class HornConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 聊天文本最大字数限制
        /// </summary>
        public readonly int wordLimit;
        /// <summary>
        /// 冷却时间(秒)
        /// </summary>
        public readonly int cd;
        /// <summary>
        /// 一行滚动到底的秒数
        /// </summary>
        public readonly int rollTime;
    }
}
