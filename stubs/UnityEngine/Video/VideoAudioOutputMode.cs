// Stand-in for Unity's VideoAudioOutputMode (UnityEngine.Video): where a video's sound goes.
namespace UnityEngine.Video
{
    public enum VideoAudioOutputMode
    {
        None = 0,
        AudioSource = 1,
        Direct = 2
    }
}
