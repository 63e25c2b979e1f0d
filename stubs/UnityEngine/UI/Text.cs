// Stand-in for Unity's Text (UnityEngine.UI): a UI label; keeps its text and settings, and gives a
// preferred size measured from the text (half the font size a Latin character, a full one for
// wider characters, rich-text tags left out); nothing is drawn.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public partial class Text : MaskableGraphic
    {
        private static readonly Regex RichTextTag = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle;
        [SerializeField] private TextAnchor m_Alignment;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow;
        [SerializeField] private VerticalWrapMode m_VerticalOverflow;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MinSize = 10;
        [SerializeField] private int m_MaxSize = 40;
        [SerializeField] private float m_LineSpacing = 1f;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public FontStyle fontStyle
        {
            get { return m_FontStyle; }
            set { m_FontStyle = value; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        public bool supportRichText
        {
            get { return m_RichText; }
            set { m_RichText = value; }
        }

        public HorizontalWrapMode horizontalOverflow
        {
            get { return m_HorizontalOverflow; }
            set { m_HorizontalOverflow = value; }
        }

        public VerticalWrapMode verticalOverflow
        {
            get { return m_VerticalOverflow; }
            set { m_VerticalOverflow = value; }
        }

        public bool resizeTextForBestFit
        {
            get { return m_BestFit; }
            set { m_BestFit = value; }
        }

        public int resizeTextMinSize
        {
            get { return m_MinSize; }
            set { m_MinSize = value; }
        }

        public int resizeTextMaxSize
        {
            get { return m_MaxSize; }
            set { m_MaxSize = value; }
        }

        public float lineSpacing
        {
            get { return m_LineSpacing; }
            set { m_LineSpacing = value; }
        }

        public float pixelsPerUnit
        {
            get { return 1f; }
        }

        /// <summary>The width the text needs on one line per line break (the widest line).</summary>
        public virtual float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (string line in ShownText.Split('\n'))
                {
                    widest = Math.Max(widest, LineWidth(line));
                }
                return widest;
            }
        }

        /// <summary>The height of the text's lines, wrapped to the element's width unless it overflows.</summary>
        public virtual float preferredHeight
        {
            get
            {
                float width = rectTransform == null ? 0f : rectTransform.rect.width;
                int lines = 0;
                foreach (string line in ShownText.Split('\n'))
                {
                    float lineWidth = LineWidth(line);
                    lines += m_HorizontalOverflow == HorizontalWrapMode.Wrap && width > 0f && lineWidth > width ? (int)Math.Ceiling(lineWidth / width) : 1;
                }
                return lines * m_FontSize * m_LineSpacing * 1.15f;
            }
        }

        private string ShownText
        {
            get { return m_RichText ? RichTextTag.Replace(m_Text, string.Empty) : m_Text; }
        }

        private float LineWidth(string line)
        {
            float width = 0f;
            foreach (char c in line)
            {
                width += c < 0x2E80 ? m_FontSize * 0.5f : m_FontSize;
            }
            return width;
        }
    }
}
