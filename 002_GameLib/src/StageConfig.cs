/*
 * Holds one stage's configuration as read-only fields: the main UI path, UI type codes, switch
 * type and lighting data. GameStage parses UiSwitchType into an enum and uses MainUIPath to open
 * the stage's window. Two lazy getters turn the raw light arrays into Unity Vector3 and Color
 * values on first use and keep the results.
 */
using UnityEngine;
using HonorCore.Config;
 
using GameLib;

namespace GameLib
{
    public class StageConfig : Config
    {
        /// <summary>
        /// 挂载的Stage脚本
        /// </summary>
        public readonly string ParentComponent;

        /// <summary>
        /// 挂载的Stage脚本
        /// </summary>
        public readonly string StageClass;

        /// <summary>
        /// 新版MainUI
        /// </summary>
        public readonly string MainUIPath;
        /// <summary>
        /// UI层次
        /// </summary>
        public readonly int SceneType;
        /// <summary>
        /// UI的界面样式
        /// </summary>
        public readonly int UIViewType;
        /// <summary>
        /// 返回键响应类型
        /// </summary>
        public readonly int UseBackType;
        /// <summary>
        /// 隐藏类型
        /// </summary>
        public readonly int HideType;

        /// <summary>
        /// 是否启用光照系统
        /// </summary>
        public readonly bool IsUseLight;
        /// <summary>
        /// 光照位置
        /// </summary>
        public readonly float[][] LightPostion;
        /// <summary>
        /// 光照强度
        /// </summary>
        public readonly float[] LightIntensity;
        /// <summary>
        /// 光照色彩
        /// </summary>
        public readonly float[][] LightColor;
        /// <summary>
        /// 是否使用入场动画
        /// </summary>
        public readonly bool IsUseOpenAni;

        /// <summary>
        /// Defaults to the name of EUiSwitchType.CloseParent. GameStage's constructor parses this
        /// text back into the enum.
        /// </summary>
        public readonly string UiSwitchType = EUiSwitchType.CloseParent.ToString();

        private Vector3[] _lightPostion;

        public Vector3[] GetLightPostion()
        {
            if (_lightPostion == null)
            {
                // Built on the first call from the first two rows of LightPostion, each of which
                // needs at least three values. Later calls return the same array.
                _lightPostion = new Vector3[2];
                _lightPostion[0] = new Vector3(LightPostion[0][0], LightPostion[0][1], LightPostion[0][2]);
                _lightPostion[1] = new Vector3(LightPostion[1][0], LightPostion[1][1], LightPostion[1][2]);
            }
            return _lightPostion;
        }

        private Color[] _lightColor;

        public Color[] GetLightColor()
        {
            if (_lightColor == null)
            {
                _lightColor = new Color[2];
                // Each channel is divided by 255, so a row [255, 128, 0] gives (1, about 0.502,
                // 0). The three-argument Color constructor sets alpha to 1. The result is cached
                // like the light positions.
                _lightColor[0] = new Color(LightColor[0][0] / 255, LightColor[0][1] / 255, LightColor[0][2] / 255);
                _lightColor[1] = new Color(LightColor[1][0] / 255, LightColor[1][1] / 255, LightColor[1][2] / 255);
            }
            return _lightColor;
        }
    }
}
