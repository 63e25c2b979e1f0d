// Stand-in for Unity's Image (UnityEngine.UI): shows a sprite; keeps its sprite and fill.
namespace UnityEngine.UI
{
    public partial class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        /// <summary>How much of a filled image shows, 0 to 1.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>The sprite's width (0 without a sprite).</summary>
        public virtual float preferredWidth
        {
            get { return m_Sprite == null ? 0f : m_Sprite.rect.width; }
        }

        public override Texture mainTexture
        {
            get { return m_Sprite == null ? null : m_Sprite.texture; }
        }

        /// <summary>Sizes the element to its sprite.</summary>
        public override void SetNativeSize()
        {
            if (m_Sprite != null)
            {
                RectTransform rect = rectTransform;
                rect.anchorMax = rect.anchorMin;
                rect.sizeDelta = m_Sprite.rect.size;
            }
        }
    }
}
