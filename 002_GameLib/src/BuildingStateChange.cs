namespace GameLib
{
    /// <summary>
    /// Global event names about buildings. LVChange carries the building sid and its new level.
    /// </summary>
    public enum BuildingStateChange
    {
        LVChange,               //建筑等级变化
        NormalUpgradeTimeOver,  //升级队列结束
    }
}
