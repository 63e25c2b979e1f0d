/*
 * Upgrade payment modes: Normal is 0 and UseGold follows as 1.
 */
namespace GameLib
{
    public enum BuildingDevelopmentType
    {
        Normal = 0, //免费升级
        UseGold,    //使用铜币升级
    }
}
