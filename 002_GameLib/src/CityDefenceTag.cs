namespace GameLib
{
    /// <summary>
    /// Tabs of the city defence window.
    /// </summary>
    public enum CityDefenceTag
    {
        CityDefenceUpgrade,     //城防升级
        Garrison,               //驻防
        Team,                   //协防队伍
    }
}
