namespace GameLib
{
    /// <summary>
    /// 军队属性
    /// </summary>
    public enum ArmyAtrr
    {
        /// <summary>
        /// 默认属性
        /// </summary>
        None,

        /// <summary>
        /// 友军
        /// </summary>
        Fri,

        /// <summary>
        /// 自己
        /// </summary>
        Mine,

        /// <summary>
        /// 敌军
        /// </summary>
        Ememy,
    }

    /// <summary>
    /// Starts at 1, so a zeroed field is not a valid ArmyType.
    /// </summary>
    public enum ArmyType
    {
        Role = 1,
        Sociaty_ChongChe = 2,
    }
}
