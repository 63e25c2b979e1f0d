namespace GameLib
{
    /// <summary>
    /// Animation names of a hero card.
    /// </summary>
    public enum EAnimName
    {
        opening,
        show,
    }
}
