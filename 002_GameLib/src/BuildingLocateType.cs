namespace GameLib
{
    public enum BuildingLocateType
    {
        /// <summary>
        /// Values are positional from 0 to 3.
        /// </summary>
        CentreView,         //建筑居中
        UpgradeView,        //建筑升级界面
        Rewind,             //大世界地图复位
        MainRoadMiddle     //主要道路中间
    }
}
