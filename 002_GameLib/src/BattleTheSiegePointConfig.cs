using HonorCore.Config;
using BattleSystem;

namespace GameLib
{
    /// <summary>
    /// 攻城战场景特效配置，发射点数据
    /// </summary>
    public class BattleTheSiegePointConfig : Config
    {
        /// <summary>
        /// 发射点
        /// </summary>
        public readonly float[] point;
        /// <summary>
        /// 弹头prefab
        /// </summary>
        public readonly string objectPath;
        /// <summary>
        /// 弹尾path
        /// </summary>
        public readonly string effectEndPosPath;
        /// <summary>
        /// 高空最小高度
        /// </summary>
        public readonly float minHeight;
        /// <summary>
        /// 高空最大高度
        /// </summary>
        public readonly float maxHeight;
        /// <summary>
        /// 最小飞行速度 (km/h)
        /// </summary>
        public readonly float minSpeed;
        /// <summary>
        /// 最大飞行速度(km/h)
        /// </summary>
        public readonly float maxSpeed;
        /// <summary>
        /// 近路径角度。左
        /// </summary>
        public readonly float minAngle;
        /// <summary>
        /// 近路径角度。右
        /// </summary>
        public readonly float maxAngle;
        /// <summary>
        /// 发射类型 
        /// </summary>
        public readonly EBattleRoleType pointType;
    }
}
