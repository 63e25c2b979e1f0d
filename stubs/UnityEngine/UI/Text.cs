// Stand-in for Unity's Text (UnityEngine.UI): a UI label; keeps its text and settings, and gives a
// preferred size measured from the text by TextGenerator; nothing is drawn.

namespace UnityEngine.UI
{
    public partial class Text : MaskableGraphic
    {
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
        private TextGenerator m_TextCache;
        private TextGenerator m_TextCacheForLayout;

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

        public float pixelsPerUnit
        {
            // Fixed at 1 here; Unity's Text derives it from its canvas's scale factor and, for a
            // non-dynamic font, from the font size.
            get { return 1f; }
        }

        public TextGenerator cachedTextGenerator
        {
            get { return m_TextCache ?? (m_TextCache = new TextGenerator()); }
        }

        public TextGenerator cachedTextGeneratorForLayout
        {
            get { return m_TextCacheForLayout ?? (m_TextCacheForLayout = new TextGenerator()); }
        }

        /// <summary>The settings the text is measured with, in a box of the given size.</summary>
        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            // Font, style, alignment, vertical overflow and best fit are left out and line spacing
            // is fixed at 1; Unity's Text passes all of them.
            return new TextGenerationSettings
            {
                fontSize = m_FontSize,
                lineSpacing = 1f,
                richText = m_RichText,
                horizontalOverflow = m_HorizontalOverflow,
                generationExtents = extents
            };
        }

        public Rect GetPixelAdjustedRect()
        {
            // Always the plain rect here; Unity snaps it to pixels on pixel-perfect screen-space
            // canvases.
            return rectTransform.rect;
        }

        /// <summary>The width the text needs (its widest line).</summary>
        public virtual float preferredWidth
        {
            get { return cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)); }
        }

        /// <summary>The height of the text's lines, wrapped to the element's width.</summary>
        public virtual float preferredHeight
        {
            get { return cachedTextGeneratorForLayout.GetPreferredHeight(m_Text, GetGenerationSettings(new Vector2(GetPixelAdjustedRect().width, 0f))); }
        }
    }
}
