// Stand-in for Unity's GradientAlphaKey (UnityEngine): an alpha at a time (0 to 1) of a gradient.
namespace UnityEngine
{
    public partial struct GradientAlphaKey
    {
        public float alpha;
        public float time;
    }
}
