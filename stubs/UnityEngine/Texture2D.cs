// Stand-in for Unity's Texture2D (UnityEngine): a 2D image of a given size; pixels are not kept.
namespace UnityEngine
{
    public sealed partial class Texture2D : Texture
    {
        private Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }
    }
}
