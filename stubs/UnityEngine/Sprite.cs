// Stand-in for Unity's Sprite (UnityEngine): a picture cut from a texture; nothing is drawn.
namespace UnityEngine
{
    public sealed partial class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect = new Rect(0f, 0f, 2f, 2f);

        public Texture2D texture
        {
            get { return m_Texture; }
        }

        public Rect rect
        {
            get { return m_Rect; }
        }
    }
}
