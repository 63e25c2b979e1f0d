using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// 建筑地块状态
    /// </summary>
    public enum BuildingAreaState
    {
        /// <summary>
        /// 未开启
        /// </summary>
        UnOpen,

        /// <summary>
        /// 未解锁
        /// </summary>
        Lock,

        /// <summary>
        /// 解锁中
        /// </summary>
        IsInUnLocking,

        /// <summary>
        /// 已解锁
        /// </summary>
        Unlock,

    }
}
