using HonorCore.Config;
namespace GameLib
{
    /// <summary>
    /// Localised mail title and body; placeholders are filled elsewhere.
    /// </summary>
    public class MailSourceConfig : Config
    {
        /// <summary>
        /// 标题(@unknow@为未翻译) @id@为邮件ID @para[x]@为参数x
        /// </summary>
        [LangAsset]
        public readonly string Theme;
        /// <summary>
        /// 内容 (@unknow@为未翻译) @id@为邮件ID @para[x]@为参数x
        /// </summary>
        [LangAsset]
        public readonly string Content;
    }
}
