/*
 * Maps a level value, Lv, to a reward value, awardID, with one row per entry.
 */
namespace GameLib
{
    /// <summary>
    /// 等级奖励配置表
    /// </summary>
    public class LvRewardConfig : HonorCore.Config.Config
    {
        public readonly int Lv;

        public readonly int awardID;
    }
}
