using HonorCore.Config;
using System.Collections.Generic;
namespace GameLib
{
    /// <summary>
    /// RTL marks right-to-left layout.
    /// </summary>
    public class LangConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 语言类型
        /// </summary>
        public readonly string LangType;

        /// <summary>
        /// 语言包路径
        /// </summary>
        public readonly string LangPackagePath;

        /// <summary>
        /// 语言配置文件路径
        /// </summary>
        public readonly string LanguagePath;

        /// <summary>
        /// 字体路径
        /// </summary>
        public readonly string FontPath;

        /// <summary>
        /// 标题字体路径
        /// </summary>
        public readonly string TitleFontPath;

        /// <summary>
        /// 阿拉伯
        /// </summary>
        public readonly bool RTL;
    }

    class LangSymbolConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// The column is parsed straight into a List&lt;char&gt;.
        /// </summary>
        public readonly List<char> symbol;
    }
}
