/*
 * Read-only config record holding a skip value, jagged arrays of long step ids, and a talk flag.
 */
namespace GameLib
{
    using HonorCore;
    using HonorCore.Config;

    public class StoryStepConfig : Config
    {
        /// <summary>
        /// 跳过
        /// </summary>
        public readonly int Skip;
        public readonly long[][] Steps;

        public readonly bool IsTalk;
    }
}
