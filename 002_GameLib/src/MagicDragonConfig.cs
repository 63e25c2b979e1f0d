using HonorCore.Config;

namespace GameLib
{
    public class MagicDragonConfig : Config
    {
        /// <summary>
        /// Localised dragon name, followed by model and icon paths.
        /// </summary>
        [LangAsset]
        public readonly string name;
        public readonly string modelshow;
        public readonly string model;
        public readonly string icon;
        /// <summary>
        /// 最大等级
        /// </summary>
        public readonly int maxLevel;
        /// <summary>
        /// 最大星级
        /// </summary>
        public readonly int maxStar;
        /// <summary>
        /// 开启条件
        /// </summary>
        public readonly int[] openCondition;
        /// <summary>
        /// 属性标识
        /// </summary>
        public readonly long[] AttributeID;
        /// <summary>
        /// Skill sids for this dragon.
        /// </summary>
        public readonly long[] skills;
        /// <summary>
        /// 天赋ID
        /// </summary>
        public readonly long talentID;
        /// <summary>
        /// 类型标签
        /// </summary>
        public readonly string[] recommendType;
        /// <summary>
        /// 历史介绍
        /// </summary>
        [LangAsset]
        public readonly string history;
        /// <summary>
        /// 屏幕点击判定大小
        /// </summary>
        public readonly float[] size_x_y_z;
         /// <summary>
        /// 喷火的音效
        /// </summary>
        public readonly long fireAudio;
    }
}
