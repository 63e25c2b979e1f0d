namespace GameLib
{
    /// <summary>
    /// The three parts of a sociaty flag that can be edited.
    /// </summary>
    public enum FlagType
    {
        Bg,     //旗面
        Logo,   //图案
        Pole,   //旗杆
    }
}
