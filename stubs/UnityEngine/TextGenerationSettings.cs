// Stand-in for Unity's TextGenerationSettings (UnityEngine): the settings text is measured with.
using UnityEngine.UI;

namespace UnityEngine
{
    public partial struct TextGenerationSettings
    {
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public HorizontalWrapMode horizontalOverflow;
        /// <summary>The box the text is laid out in (a width of 0: no wrapping).</summary>
        public Vector2 generationExtents;
    }
}
