using HonorCore.Config;
namespace GameLib
{
    /// <summary>
    /// Time left in each stage of a major event and its image path.
    /// </summary>
    public class MajorTimeConfig : Config
    {
        /// <summary>
        /// 重大事件各阶段剩余时间
        /// </summary>
        public readonly long continueTime;
        /// <summary>
        /// 重大事件各阶段图片信息的路径
        /// </summary>
        public readonly string MajorPath;
    }
}
