using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// Table row for prosperity thresholds and the attributes they grant.
    /// </summary>
    public class FlourishConfig:Config
    {
        /// <summary>
        /// 判定值
        /// </summary>
        public readonly int[] value;
        
        /// <summary>
        /// 增加的属性
        /// </summary>
        public readonly long attr;

        /// <summary>
        /// 初始铜币索引的判定值
        /// </summary>
        public readonly int initValue;
        /// <summary>
        /// 道具价格
        /// </summary>
        public readonly float price;
        
        /// <summary>
        /// 繁荣度Debuff
        /// </summary>
        public readonly int debuffId;
    }
}
