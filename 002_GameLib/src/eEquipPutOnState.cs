namespace GameLib
{
    /// <summary>
    /// Whether an equipment piece is worn (EquipData.state).
    /// </summary>
    public enum eEquipPutOnState
    {
        Putin = 1,      //已穿戴
    }
}
