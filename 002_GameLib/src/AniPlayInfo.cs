using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// 播放动画的信息
    /// </summary>
    public struct AniPlayInfo
    {
        /// <summary>
        /// 动画名称
        /// </summary>
        public string aniName;

        /// <summary>
        /// 动画迭代信息
        /// </summary>
        public WrapMode wrap;

        /// <summary>
        /// 动画播放速度
        /// </summary>
        public float speed;

        /// <summary>
        /// 动画的开始时间
        /// </summary>
        public float startTime;

        /// <summary>
        /// 动画播放时长
        /// </summary>
        public float length;
    }
}
