namespace GameLib
{
    using HonorCore;
    using HonorCore.Config;

    /// <summary>
    /// Condition holds the trigger values; what each entry means depends on the node type built
    /// from StoryType.
    /// </summary>
    public class StoryNodeConfig : Config
    {
        /// <summary>
        /// 剧情类型
        /// </summary>
        public readonly int StoryType;

        /// <summary>
        /// 展示次数
        /// </summary>
        public readonly int ShowNum;

        /// <summary>
        /// 剧情编号
        /// </summary>
        public readonly long StoryStepSid;

        /// <summary>
        /// 条件
        /// </summary>
        public readonly string[] Condition;
    }
}
