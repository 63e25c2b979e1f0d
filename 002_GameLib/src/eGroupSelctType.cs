namespace GameLib
{
    /// <summary>
    /// Where the artifact group window is opened from.
    /// </summary>
    public enum eGroupSelctType
    {
        FormationLevel = 2,     //关卡布阵
    }
}
