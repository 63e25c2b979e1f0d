// Stand-in for Unity's WrapMode (UnityEngine): how an animation goes on past its end.
namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        ClampForever = 8
    }
}
