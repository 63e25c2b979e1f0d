namespace GameLib
{
    /// <summary>
    /// Global events of city defence making.
    /// </summary>
    public enum CityDefenceMakeType
    {
        MakeOver,   //城防制造完成
    }
}
