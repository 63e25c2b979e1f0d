using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// 属性转化配置，做多端字段绑定，主要用于客户端根据接收到的网络包中  字符创属性名字 获取获取客户端 属性id，进行对应的改变
    /// </summary>
    public class AttrTranslateConfig:Config
    {
        /// <summary>
        /// 服务器对应字段
        /// </summary>
        public readonly string serverAttrName;
        
        /// <summary>
        /// 客户端对应字段
        /// </summary>
        public readonly int clientAttrId;

        /// <summary>
        /// 是否是百分比属性
        /// </summary>
        public readonly bool isPercentAttr;
    }
}
