/*
 * Defines the flag colour rows and the flag-part rows. The three concrete part classes add no
 * fields; they only give the shared partName, path2D and path3D layout separate types.
 */
using UnityEngine;

namespace GameLib
{
    public class SociatySystemFlagColorCofig : HonorCore.Config.Config
    {
        public readonly int type;

        public readonly int[] color;

        /// <summary>
        /// 设置颜色值
        /// </summary>
        public Color configColor
        {
            get
            {
                // color must hold at least three values on a 0-255 scale. Each is divided by 255f
                // and alpha stays at 1, so [255, 0, 51] gives (1, 0, 0.2, 1), and any fourth value
                // is ignored.
                return new Color(color[0] / 255f, color[1] / 255f, color[2] / 255f);
            }
        }
    }

    #region 联盟标志
    //联盟标志
    public abstract class SociatySystemFlagConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 联盟标志部位
        /// </summary>
        public readonly string partName;

        /// <summary>
        /// 2d图片路径
        /// </summary>
        public readonly string path2D;

        /// <summary>
        /// 3d图片路径
        /// </summary>
        public readonly string path3D;

    }

    //联盟标志-Icon
    public class SociatySystemIconConfig : SociatySystemFlagConfig
    {

    }

    //联盟标志-Icon-头像
    public class SociatySystemIconFigureConfig : SociatySystemFlagConfig
    {

    }

    //联盟标志-Icon-按钮
    public class SociatySystemIconButtomConfig : SociatySystemFlagConfig
    {

    }
    #endregion
}
