/*
 * Config record pairing an integer micro-story type with a string value; both fields are read-only
 * once loaded.
 */
using GameLib;
using Game;

namespace GameLib
{
    using HonorCore;
    using HonorCore.Config;

    public class StoryDataConfig : Config
    {
        /// <summary>
        /// 微剧情类型
        /// </summary>
        public readonly int SampleType;
        /// <summary>
        /// 值
        /// </summary>
        public readonly string Value;
    }
}
