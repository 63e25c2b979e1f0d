namespace GameLib
{
    /// <summary>
    /// Picture quality setting; Davice, the lowest, follows the device.
    /// </summary>
    public enum EGraphicsQuality
    {
        Davice,     //跟随设备
        Better,     //较好
    }
}
