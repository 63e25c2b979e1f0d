namespace GameLib
{
    /// <summary>
    /// Plain text fields with no LangAsset attribute.
    /// </summary>
    public class HelpItemConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 标题
        /// </summary>
        public readonly string Title;
        /// <summary>
        /// //图标
        /// </summary>
        public readonly string Icon;
        /// <summary>
        /// 内容标题 带颜色
        /// </summary>
        public readonly string Desc1;
        /// <summary>
        /// 内容详细，不携带颜色
        /// </summary>
        public readonly string Desc2;
    }
}
