namespace GameLib
{
    /// <summary>
    /// A model that can tell whether its entry on the main view wants a red point.
    /// </summary>
    public interface IShowRedPoint
    {
        bool OnShowRedPoint();
    }
}
