// Stand-in for Unity's VideoPlayer (UnityEngine.Video): plays a video clip; nothing is shown or
// heard. Prepare is done at once (prepareCompleted is called).
namespace UnityEngine.Video
{
    public sealed partial class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler prepareCompleted;

        public VideoSource source { get; set; }

        public VideoAudioOutputMode audioOutputMode { get; set; }

        public VideoClip clip { get; set; }

        public RenderTexture targetTexture { get; set; }

        /// <summary>The frame being shown: the target texture.</summary>
        public Texture texture
        {
            get { return targetTexture; }
        }

        public void EnableAudioTrack(ushort trackIndex, bool enabled)
        {
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
        }

        public void Prepare()
        {
            if (prepareCompleted != null)
            {
                prepareCompleted(this);
            }
        }

        public void Play()
        {
        }
    }
}
