namespace GameLib
{
    /// <summary>
    /// Whether a dragon is placed in a team; None means it is free.
    /// </summary>
    public enum DragonState
    {
        None,
    }
}
