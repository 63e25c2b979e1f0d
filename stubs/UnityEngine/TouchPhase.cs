// Stand-in for Unity's TouchPhase (UnityEngine): the phase of a touch.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1
    }
}
