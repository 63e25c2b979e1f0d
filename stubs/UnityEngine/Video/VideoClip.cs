// Stand-in for Unity's VideoClip (UnityEngine.Video): a video asset.
namespace UnityEngine.Video
{
    public sealed partial class VideoClip : Object
    {
    }
}
