/*
 * Building operation codes; NormalFinish and ImmediatelyFinish reuse the values 0 and 1.
 */
namespace GameLib
{
    public enum BuildingOperatorType
    {
        NormalUpgrade = 0,          //正常升级
        DirectlyFinish,             //使用建造神水直接完成升级或建造
        NormalFinish = 0,       //正常完成
        ImmediatelyFinish       //使用建造神水立即完成
    }
}
