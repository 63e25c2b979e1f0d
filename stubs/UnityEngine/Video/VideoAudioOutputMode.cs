// Stand-in for Unity's VideoAudioOutputMode (UnityEngine.Video): where a video's sound goes.
namespace UnityEngine.Video
{
    public enum VideoAudioOutputMode
    {
        AudioSource = 1
    }
}
