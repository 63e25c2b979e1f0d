// Stand-in for Unity's VideoSource (UnityEngine.Video): where a video comes from.
namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0
    }
}
