namespace GameLib
{
    /// <summary>
    /// How the guide aside window is opened (its first argument). Normal shows the pages of a
    /// guide action and calls back when done.
    /// </summary>
    public enum AsideType
    {
        Normal = 2,
    }
}
