using HonorCore.Config;
namespace GameLib
{
    /// <summary>
    /// 任务系统每日奖励项
    /// </summary>
    public class TaskAwardBoxConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 积分总和
        /// </summary>
        public readonly int AllValue;

        /// <summary>
        /// 奖励领取所需积分
        /// </summary>
        public readonly int[] IntegralArr;

        /// <summary>
        /// 奖励列表
        /// </summary>
        public readonly string[][] AwardBoxArr;
    }
}
