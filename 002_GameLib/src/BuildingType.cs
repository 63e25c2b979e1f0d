/*
 * Numbers each building kind from 1 to 25 with no gaps. The order does not follow BuildingSID's,
 * so a kind cannot be read off a sid's digits. For example, TechnologyAcademy is 11 here while its
 * sid, 32201, sits between WareHouse and DefensiveWall.
 */
namespace GameLib
{
    /// <summary>
    /// Kind of a building (BuildingConfig's type). The resource kinds share their numbers with
    /// ResBuildingType.
    /// </summary>
    public enum BuildingType
    {
        LordMansion = 1,        //领主府
        /// <summary>
        /// Kinds 2 to 5 are the four resource fields.
        /// </summary>
        Sawmill = 2,            //伐木场
        IronMine = 3,           //铁矿
        StonePit = 4,           //石矿
        Cropland = 5,           //农田
        WareHouse = 6,          //仓库
        House = 7,              //民居
        DefensiveWall = 8,      //城墙
        Barrack = 9,            //兵营
        Invalides = 10,         //伤兵营
        TechnologyAcademy = 11, //科技学院
        Lottery = 12,           //酒馆
        Altar = 13,             //祭坛
        MarketPlace = 14,       //市场
        Portal = 15,            //传送门
        BulletinBoard = 16,     //公告板
        Sociaty = 17,           //军团
        MagicDragonNest = 18,   //龙巢
        WarHall = 19,           //战争大厅
        TradeDock = 20,         //贸易码头
        HeroPalace = 21,        //神器殿
        DrillGround = 22,       //校场
        KnightGlory = 23,       //骑士荣耀
        Carnival = 24,          //嘉年华
        EagleTower = 25,        //鹰塔
    }
}
