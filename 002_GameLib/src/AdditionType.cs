namespace GameLib
{
    /// <summary>
    /// 属性加成来源枚举
    /// </summary>
    public enum AdditionType
    {
        /// <summary>
        /// 无修改
        /// </summary>
        Normal,

        /// <summary>
        /// 修改装置加成
        /// </summary>
        Hero,

        /// <summary>
        /// 修改部队加成
        /// </summary>
        Corps
    }
}
