// Stand-in for HonorFore's AorShrinkText (HonorFore.App): a Text that tells whether its text is wider
// than its box (crosses it) and how many characters fit.
using UnityEngine;
using UnityEngine.UI;

namespace HonorFore.App
{
    public partial class AorShrinkText : Text
    {
        /// <summary>The text is wider than the box.</summary>
        public bool isCross
        {
            get { return NowCharacterCount < (text ?? string.Empty).Length; }
        }

        /// <summary>How many of the text's characters fit in the box.</summary>
        public int NowCharacterCount
        {
            get
            {
                int length = (text ?? string.Empty).Length;
                float width = rectTransform.rect.width;
                float needed = preferredWidth;
                if (length == 0 || needed <= width || width <= 0f)
                {
                    return length;
                }
                return Mathf.FloorToInt(length * width / needed);
            }
        }
    }
}
