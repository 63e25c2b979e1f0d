/*
 * Row describing one season: localized name and description, an attribute reference, a day value
 * and an icon. It also holds map and main-scene effect, audio and resource paths, plus the
 * night-time boundaries and light levels.
 */
namespace GameLib
{
    /// <summary>
    /// 四季变化表
    /// </summary>
    public class SeasonConfig : HonorCore.Config.Config
    {
        [HonorCore.Config.LangAsset]
        public readonly string name;
        [HonorCore.Config.LangAsset]
        public readonly string desc;
        /// <summary>
        /// attr is stored as a long reference, in the same way as the attr field of the technology
        /// rows.
        /// </summary>
        public readonly long attr;
        public readonly int day;
        public readonly string icon;
        /// <summary>
        /// 地图上特效名字
        /// </summary>
        public readonly string mapEffectPath;
        /// <summary>
        /// 播放环境音的language表id(地图上的环境音)
        /// </summary>
        public readonly long mapAudioPath;
        /// <summary>
        /// 播放环境音的language表id(主场景环境音)
        /// </summary>
        public readonly long mainAudioPath;
        /// <summary>
        /// 播放环境音的language表id(主场景环境音)
        /// </summary>
        public readonly long mainAudioEnvirPath;
        /// <summary>
        /// 播放环境音的相对位置(主场景环境音)
        /// </summary>
        public readonly float[] mainAudioEnvirPosition;
        /// <summary>
        /// The three map paths are plain strings with no helper here, so callers use them exactly
        /// as the row stores them.
        /// </summary>
        public readonly string mapResPath;
        public readonly string mapPlanPath;
        public readonly string mapIconPath;
        /// <summary>
        /// 白天晚上分界
        /// </summary>
        public readonly string[] nightTime;

        /// <summary>
        /// 夜晚照明衰弱，等级衰弱
        /// </summary>
        public readonly int[] nightLightLevel;
    }
}
