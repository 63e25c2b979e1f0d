/*
 * Parses one chat-skin description string into fixed offsets, a text colour and a background
 * rectangle, all set once by the constructor. The string holds eight '|'-separated segments in a
 * fixed order, and each segment is a '+'-separated list of integers read with StringUtils.Str2Int.
 */
using System;

using UnityEngine;


namespace GameLib
{
    public class ChatSkinValueData
    {
        /// <summary>
        /// 图片偏移量 左侧
        /// </summary>
        public readonly Vector2 ImageOffect_L;

        /// <summary>
        /// 图片偏移量 右侧
        /// </summary>
        public readonly Vector2 ImageOffect_R;

        /// <summary>
        /// 文字偏移量 左侧
        /// </summary>
        public readonly Vector2 TextOffect_L;

        /// <summary>
        /// 文字偏移量 右侧
        /// </summary>
        public readonly Vector2 TextOffect_R;

        /// <summary>
        /// 聊天气泡偏移量 左侧
        /// </summary>
        public readonly Vector2 TalkOffect_L;

        /// <summary>
        /// 聊天气泡偏移量 右侧
        /// </summary>
        public readonly Vector2 TalkOffect_R;

        /// <summary>
        /// 文本颜色
        /// </summary>
        public readonly Color TextColor;

        /// <summary>
        /// 背景Rect
        /// </summary>
        public readonly Rect BgRect;

        /// <summary>
        /// _info needs at least eight segments, with two '+' parts in each offset segment and four
        /// in the colour and rect segments. Fewer parts raise IndexOutOfRangeException.
        /// </summary>
        public ChatSkinValueData(string _info)
        {
            string[] skinStr = _info.Split('|');

            //背景图片偏移量――左

            string[] offectStr = skinStr[0].Split('+');
            // Segments 0 to 5 each become an x, y pair, so "10+20" gives (10, 20). Any extra '+'
            // parts are ignored.
            ImageOffect_L = new Vector2(StringUtils.Str2Int(offectStr[0]), StringUtils.Str2Int(offectStr[1]));

            //背景图片偏移量――右
            offectStr = skinStr[1].Split('+');
            ImageOffect_R = new Vector2(StringUtils.Str2Int(offectStr[0]), StringUtils.Str2Int(offectStr[1]));

            //文字偏移量――左
            offectStr = skinStr[2].Split('+');
            TextOffect_L = new Vector2(StringUtils.Str2Int(offectStr[0]), StringUtils.Str2Int(offectStr[1]));

            //文字偏移量――右
            offectStr = skinStr[3].Split('+');
            TextOffect_R = new Vector2(StringUtils.Str2Int(offectStr[0]), StringUtils.Str2Int(offectStr[1]));

            //聊天气泡偏移量 左侧
            offectStr = skinStr[4].Split('+');
            TalkOffect_L = new Vector2(StringUtils.Str2Int(offectStr[0]), StringUtils.Str2Int(offectStr[1]));

            //聊天气泡偏移量 右侧
            offectStr = skinStr[5].Split('+');
            TalkOffect_R = new Vector2(StringUtils.Str2Int(offectStr[0]), StringUtils.Str2Int(offectStr[1]));

            //文本颜色
            offectStr = skinStr[6].Split('+');
            // Channels are written on a 0-255 scale and divided by 255f because Unity's Color
            // takes values from 0 to 1, so "255+128+0+255" becomes about (1, 0.502, 0, 1).
            TextColor = new Color(StringUtils.Str2Int(offectStr[0]) / 255f, StringUtils.Str2Int(offectStr[1]) / 255f, StringUtils.Str2Int(offectStr[2]) / 255f, StringUtils.Str2Int(offectStr[3]) / 255f);

            //背景Rect
            offectStr = skinStr[7].Split('+');
            // The order is x, y, width, height, which matches the Rect constructor.
            BgRect = new Rect(StringUtils.Str2Int(offectStr[0]), StringUtils.Str2Int(offectStr[1]), StringUtils.Str2Int(offectStr[2]), StringUtils.Str2Int(offectStr[3]));
        }
    }
}
