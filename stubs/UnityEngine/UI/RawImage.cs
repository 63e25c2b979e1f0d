// Stand-in for Unity's RawImage (UnityEngine.UI): shows a texture; keeps its texture and UV rect.
namespace UnityEngine.UI
{
    public partial class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        public Rect uvRect
        {
            get { return m_UVRect; }
            set { m_UVRect = value; }
        }

        public override Texture mainTexture
        {
            get { return m_Texture; }
        }

        /// <summary>Sizes the element to its texture times its UV rect.</summary>
        public override void SetNativeSize()
        {
            if (m_Texture != null)
            {
                RectTransform rect = rectTransform;
                rect.anchorMax = rect.anchorMin;
                rect.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
            }
        }
    }
}
