// Stand-in for Unity's LightType (UnityEngine): kinds of light.
namespace UnityEngine
{
    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2
    }
}
