namespace GameLib
{
    /// <summary>
    /// Events of CrystalManager.CrystalEvent.
    /// </summary>
    public enum CyrstalEnum
    {
        AllCrystal_Add,     //获得晶石
        AllCrystal_Change,  //晶石变化
    }
}
