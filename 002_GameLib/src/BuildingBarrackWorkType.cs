namespace GameLib
{
    /// <summary>
    /// 兵营的工作类型
    /// </summary>
    public enum BuildingBarrackWorkType
    {
        /// <summary>
        /// Explicit 0 and 1, so the values stay fixed if members are reordered.
        /// </summary>
        Employ = 0, //征兵
        recuperate = 1//疗兵
    }
}
