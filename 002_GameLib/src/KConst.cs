namespace GameLib
{
    /// <summary>
    /// Shared numeric constants.
    /// </summary>
    public static class KConst
    {
        public const int INT_ZERO = 0;
    }
}
