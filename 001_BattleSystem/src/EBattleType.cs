namespace BattleSystem
{
    /// <summary>
    /// 战斗类型, the server's fight_type code. Codes above 100 end a side when its troops are gone.
    /// </summary>
    public enum EBattleType
    {
        Common = 1,         // 普通关卡
        BattleLevel = 2,    // 关卡模式
        EduMode = 3,        // 教学
        BattleReport = 4,   // 战报
        TRYFORM = 5,        // 试阵
        PVE_RAID = 6,       // 副本
        SLGBattle = 101,    // 大地图战斗
    }
}
