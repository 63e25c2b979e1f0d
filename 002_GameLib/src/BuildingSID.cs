/*
 * Gives each building of the player its id. Kinds that can have several copies take a run of
 * consecutive ids after a base, so the n-th copy is base + n. Kinds with one copy each take their
 * own id ending in 01.
 */
namespace GameLib
{
    /// <summary>
    /// Building sids: BuildingConfig ids and the keys of the player's buildings. A queue type is
    /// a building's function sid too (1 is a building upgrade, 32201 a technology).
    /// </summary>
    public enum BuildingSID
    {
        MainBuilding = 1,           //主城(建筑升级队列)
        LordMansion = 30001,        //领主府
        //伐木场
        Sawmill_1 = 30101,
        Sawmill_2 = 30102,
        Sawmill_3 = 30103,
        Sawmill_4 = 30104,
        Sawmill_5 = 30105,
        Sawmill_6 = 30106,
        Sawmill_7 = 30107,
        Sawmill_8 = 30108,
        Sawmill_9 = 30109,
        Sawmill_10 = 30110,
        Sawmill_11 = 30111,
        Sawmill_12 = 30112,
        Sawmill_13 = 30113,
        Sawmill_14 = 30114,
        Sawmill_15 = 30115,
        Sawmill_16 = 30116,
        Sawmill_17 = 30117,
        Sawmill_18 = 30118,
        Sawmill_19 = 30119,
        Sawmill_20 = 30120,
        Sawmill_21 = 30121,
        //铁矿
        IronMine_1 = 30201,
        IronMine_2 = 30202,
        IronMine_3 = 30203,
        IronMine_4 = 30204,
        IronMine_5 = 30205,
        IronMine_6 = 30206,
        IronMine_7 = 30207,
        IronMine_8 = 30208,
        IronMine_9 = 30209,
        IronMine_10 = 30210,
        IronMine_11 = 30211,
        IronMine_12 = 30212,
        IronMine_13 = 30213,
        IronMine_14 = 30214,
        IronMine_15 = 30215,
        IronMine_16 = 30216,
        IronMine_17 = 30217,
        IronMine_18 = 30218,
        IronMine_19 = 30219,
        IronMine_20 = 30220,
        IronMine_21 = 30221,
        //石矿
        StonePit_1 = 30301,
        StonePit_2 = 30302,
        StonePit_3 = 30303,
        StonePit_4 = 30304,
        StonePit_5 = 30305,
        StonePit_6 = 30306,
        StonePit_7 = 30307,
        StonePit_8 = 30308,
        StonePit_9 = 30309,
        StonePit_10 = 30310,
        StonePit_11 = 30311,
        StonePit_12 = 30312,
        StonePit_13 = 30313,
        StonePit_14 = 30314,
        StonePit_15 = 30315,
        StonePit_16 = 30316,
        StonePit_17 = 30317,
        StonePit_18 = 30318,
        StonePit_19 = 30319,
        StonePit_20 = 30320,
        StonePit_21 = 30321,
        //农田
        Cropland_1 = 30401,
        Cropland_2 = 30402,
        Cropland_3 = 30403,
        Cropland_4 = 30404,
        Cropland_5 = 30405,
        Cropland_6 = 30406,
        Cropland_7 = 30407,
        Cropland_8 = 30408,
        Cropland_9 = 30409,
        Cropland_10 = 30410,
        Cropland_11 = 30411,
        Cropland_12 = 30412,
        Cropland_13 = 30413,
        Cropland_14 = 30414,
        Cropland_15 = 30415,
        Cropland_16 = 30416,
        Cropland_17 = 30417,
        Cropland_18 = 30418,
        Cropland_19 = 30419,
        Cropland_20 = 30420,
        Cropland_21 = 30421,
        //民居
        House1_1 = 30501,
        House1_2 = 30502,
        House1_3 = 30503,
        House1_4 = 30504,
        /// <summary>
        /// Single buildings from here. Their ids rise in steps of 100 through 33501, then jump to
        /// 34101, and 34501 is not used, so a building cannot be worked out from its position.
        /// </summary>
        WareHouse = 32101,          //仓库
        TechnologyAcademy = 32201,  //科技学院
        DefensiveWall = 32301,      //城墙
        Barrack = 32401,            //兵营
        Invalides = 32501,          //伤兵营
        Lottery = 32601,            //酒馆
        Altar = 32701,              //祭坛
        MarketPlace = 32801,        //市场
        Portal = 32901,             //传送门
        BulletinBoard = 33001,      //公告板
        Sociaty = 33101,            //军团
        MagicDragonNest = 33201,    //龙巢
        DrillGround = 33301,        //校场
        EagleTower = 33401,         //鹰塔
        Carnival = 33501,           //嘉年华
        /// <summary>
        /// The order here differs from BuildingType's. HeroPalace is kind 21 but comes before
        /// WarHall (19), and EagleTower (25) comes before Carnival (24), so a sid cannot be
        /// computed from a kind.
        /// </summary>
        HeroPalace = 34101,         //神器殿
        WarHall = 34201,            //战争大厅
        TradeDock = 34301,          //贸易码头
        CaveFightingForce = 34401,  //军机处
        KnightGlory = 34601,        //骑士荣耀
    }
}
