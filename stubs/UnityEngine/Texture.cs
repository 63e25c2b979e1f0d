// Stand-in for Unity's Texture (UnityEngine): an image; nothing is drawn.
namespace UnityEngine
{
    public partial class Texture : Object
    {
        internal int m_Width = 2;
        internal int m_Height = 2;

        public virtual int width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public virtual int height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }
    }
}
