// Stand-in for Unity's LightType (UnityEngine): kinds of light.
namespace UnityEngine
{
    public enum LightType
    {
        Point = 2
    }
}
