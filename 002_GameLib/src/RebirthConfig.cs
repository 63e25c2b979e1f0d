/*
 * Config row with a rebirth cost and the level and stage needed to reopen star stages.
 */
using HonorCore.Config;

namespace GameLib
{
    public class RebirthConfig : Config
    {
        public readonly int cost; //消耗洗点千分比

        public readonly int riseStageReqLv; //重新开启星阶的等级限制
        public readonly int riseStageReqStage; //重新开启星阶需要的星阶
    }
}
