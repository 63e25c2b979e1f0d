using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// The colours of the client's texts and the rich-text helpers that apply them. Quality runs
    /// 1 to 6: white, green, blue, purple, orange, red.
    /// </summary>
    public static class ColorTools
    {
        public static readonly Color Color_White = new Color32(255, 255, 255, 255);
        public static readonly Color Color_NewGreen = new Color32(115, 251, 62, 255);
        public static readonly Color Color_NewGreen_1 = new Color32(179, 241, 112, 255);
        public static readonly Color32 Color_NewGreenBlue = new Color32(62, 198, 158, 255);
        public static readonly Color Color_NewRed = new Color32(255, 72, 72, 255);
        public static readonly Color Color_NewBigRed = new Color32(255, 0, 0, 255);
        public static readonly Color Color_NewPurple = new Color32(213, 140, 255, 255);
        public static readonly Color Color_NewBlue = new Color32(129, 203, 255, 255);
        public static readonly Color Color_NewOrange = new Color32(255, 170, 60, 255);

        public static readonly Color LabelColor_Green = new Color32(127, 176, 94, 255);
        public static readonly Color LabelColor_Green2 = new Color32(144, 185, 153, 255);
        public static readonly Color LabelColor_Red = new Color32(222, 76, 76, 255);
        public static readonly Color LabelColor_Blue = new Color32(92, 170, 230, 255);
        public static readonly Color LabelColor_Orange = new Color32(255, 163, 72, 255);

        //品质色:绿 蓝 紫 橙 红
        public static readonly Color Qulity_Green = new Color32(102, 229, 84, 255);
        public static readonly Color Qulity_Blue = new Color32(67, 170, 255, 255);
        public static readonly Color Qulity_Purple = new Color32(205, 97, 255, 255);
        public static readonly Color Qulity_Orange = new Color32(255, 157, 45, 255);
        public static readonly Color Qulity_red = new Color32(255, 60, 60, 255);

        //头像底框品质色
        public static readonly Color HeadQulity_White = new Color32(200, 200, 200, 255);
        public static readonly Color HeadQulity_Green = new Color32(80, 200, 70, 255);
        public static readonly Color HeadQulity_Blue = new Color32(60, 140, 230, 255);
        public static readonly Color HeadQulity_Purple = new Color32(170, 80, 230, 255);
        public static readonly Color HeadQulity_Orange = new Color32(240, 140, 40, 255);

        public static readonly Color red = Color.red;
        public static readonly Color gray = Color.gray;

        /// <summary>
        /// Window backgrounds: Mask darkens what lies behind a window, IMG_Mask is a clear
        /// click-catcher.
        /// </summary>
        public static readonly Color Mask = new Color(0f, 0f, 0f, 0.7f);
        public static readonly Color IMG_Mask = new Color(0f, 0f, 0f, 0f);

        /// <summary>
        /// Wraps text in a rich-text colour tag, e.g. "&lt;color=#ff4848ff&gt;12&lt;/color&gt;".
        /// </summary>
        public static string HandlerTextAddColor(Color color, string text)
        {
            Color32 c = color;
            return string.Format("<color=#{0:x2}{1:x2}{2:x2}{3:x2}>{4}</color>", c.r, c.g, c.b, c.a, text);
        }

        /// <summary>
        /// Colours text by item or hero quality 1 to 6; any other quality is white.
        /// </summary>
        public static string HandlerTextAddColorForquality(int quality, string text)
        {
            return HandlerTextAddColor(GetQualityColor(quality), text);
        }

        private static Color GetQualityColor(int quality)
        {
            switch (quality)
            {
                case 2: return Qulity_Green;
                case 3: return Qulity_Blue;
                case 4: return Qulity_Purple;
                case 5: return Qulity_Orange;
                case 6: return Qulity_red;
                default: return Color_White;
            }
        }
    }
}
