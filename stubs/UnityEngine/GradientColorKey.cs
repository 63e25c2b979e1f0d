// Stand-in for Unity's GradientColorKey (UnityEngine): a colour at a time (0 to 1) of a gradient.
namespace UnityEngine
{
    public partial struct GradientColorKey
    {
        public Color color;
        public float time;
    }
}
