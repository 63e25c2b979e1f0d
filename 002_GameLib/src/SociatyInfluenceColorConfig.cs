/*
 * Stores a colour as a string and converts it through UIUtils.SexadecimalToColor each time
 * ShowColor is read, without caching the result.
 */
using UnityEngine;

namespace GameLib
{
    class SociatyInfluenceColorConfig : HonorCore.Config.Config
    {
        public readonly string Color;

        /// <summary>
        /// 颜色
        /// </summary>
        public Color32 ShowColor
        {
            get
            {
                return UIUtils.SexadecimalToColor(Color);
            }
        }
    }
}
