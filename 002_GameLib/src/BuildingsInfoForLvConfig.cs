/*
 * Config row holding the materials and the number of queues spent to unlock at a level.
 */
using HonorCore.Config;
namespace GameLib
{
    public class BuildingsInfoForLvConfig:Config
    {
        /// <summary>
        /// 花费材料
        /// </summary>
        public readonly long[] deblockingMaterial;
        
        /// <summary>
        /// 花费队列数
        /// </summary>
        public readonly int deblockingQueueNum;
    }
}
