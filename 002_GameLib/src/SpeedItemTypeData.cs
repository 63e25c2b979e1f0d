/*
 * Pairs an item's data with a settlement queue type and a wait time, all set once by the
 * constructor.
 */
using HonorCore.Misc;

namespace GameLib
{
    /// <summary>
    /// 结算特效武器数据
    /// </summary>
    public class SpeedItemTypeData
    {
        public ItemData ItemData;
        /// <summary>
        /// 结算类型
        /// </summary>
        public MSGQueueType SpeedType;
        /// <summary>
        /// 结算需要等待的时间
        /// </summary>
        public int SpeedTime;
        /// <summary>
        /// Arguments come in a different order from the fields: type, time, then item data.
        /// </summary>
        public SpeedItemTypeData(MSGQueueType _Type,int _SpeedTime,ItemData _Itemdata)
        {
            ItemData = _Itemdata;
            this.SpeedType = _Type;
            SpeedTime = _SpeedTime;
        }
    }
}
