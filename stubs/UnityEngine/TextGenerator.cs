// Stand-in for Unity's TextGenerator (UnityEngine): measures text without a font: a character below
// U+2E80 is half the font size wide, a wider (CJK) one the full size; a line is 1.15 times the
// font size (times the line spacing) high; rich-text tags take no room.
using System;
using System.Text.RegularExpressions;
using UnityEngine.UI;

namespace UnityEngine
{
    public sealed partial class TextGenerator
    {
        private static readonly Regex RichTextTag = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

        /// <summary>The width of a character at a font size.</summary>
        internal static float Advance(char c, int fontSize)
        {
            return c < 0x2E80 ? fontSize * 0.5f : fontSize;
        }

        private static string[] Lines(string str, TextGenerationSettings settings)
        {
            string shown = settings.richText ? RichTextTag.Replace(str ?? string.Empty, string.Empty) : (str ?? string.Empty);
            return shown.Split('\n');
        }

        private static float LineWidth(string line, int fontSize)
        {
            float width = 0f;
            foreach (char c in line)
            {
                width += Advance(c, fontSize);
            }
            return width;
        }

        /// <summary>The widest line's width.</summary>
        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            float widest = 0f;
            foreach (string line in Lines(str, settings))
            {
                widest = Math.Max(widest, LineWidth(line, settings.fontSize));
            }
            return widest;
        }

        /// <summary>The height of the lines, wrapped at the settings' width when they wrap.</summary>
        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            float width = settings.generationExtents.x;
            int lines = 0;
            foreach (string line in Lines(str, settings))
            {
                float lineWidth = LineWidth(line, settings.fontSize);
                bool wraps = settings.horizontalOverflow == HorizontalWrapMode.Wrap && width > 0f && lineWidth > width;
                lines += wraps ? (int)Math.Ceiling(lineWidth / width) : 1;
            }
            return lines * settings.fontSize * settings.lineSpacing * 1.15f;
        }
    }
}
