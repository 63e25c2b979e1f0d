using HonorCore.Config;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// 静态地图精灵配置
    /// </summary>
    public class TileMapDataConfig : Config
    {
        /// <summary>
        /// 显示大小类型
        /// </summary>
        public readonly TileShowType showType;
        /// <summary>
        /// 显示精灵名称
        /// </summary>
        public readonly string showSpriteName;
        /// <summary>
        /// UI显示精灵名称
        /// </summary>
        public readonly string uiShowSpriteName;
        /// <summary>
        /// 显示长宽大小
        /// </summary>
        public readonly int showSize;
        /// <summary>
        /// 材质路径
        /// </summary>
        public readonly string materiarPath;
        /// <summary>
        /// 地图数据json路径
        /// </summary>
        public readonly string jsonDataPath;
        /// <summary>
        /// 精灵图集路径
        /// </summary>
        public readonly string spriteAtlasPath;
        /// <summary>
        /// 显示位置修正
        /// </summary>
        public readonly float[] offsetPos;

        /// <summary>
        /// 大世界地图获取大小函数
        /// </summary>
        /// <returns></returns>
        public int GetAreaSize()
        {
            // Area counts square tiles, e.g. showSize 3 gives 9.
            return showSize * showSize;
        }

        /// <summary>
        /// 修正位置
        /// </summary>
        public Vector3 OffsetPos
        {
            get
            {
                // Fewer than two values yields no offset rather than an index error.
                if (offsetPos.Length < 2) return Vector3.zero;
                return new Vector3(offsetPos[0], offsetPos[1], 0f);
            }
        }
        /// <summary>
        /// 行军坐标偏移
        /// </summary>
        public readonly int[] marchBoxOffset;

        /// <summary>
        /// 行军坐标修正
        /// </summary>
        public float[] MarchBoxOffset
        {
            get
            {
                // Values are stored in hundredths, e.g. {150, -50} becomes {1.5, -0.5}; fewer than
                // two values gives {0, 0}.
                if (marchBoxOffset.Length < 2) return new float[2] { 0, 0 };
                return new float[2] { marchBoxOffset[0] / 100f, marchBoxOffset[1] / 100f };
            }
        }
    }
}
