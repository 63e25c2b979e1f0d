// Stand-in for HonorFore's SLGAudioType (HonorFore.Audio): the kind of a sound.
namespace HonorFore.Audio
{
    public enum SLGAudioType
    {
        /// <summary>The manager tells music (looping) from sound by how it is played.</summary>
        ACT_DEV_BY_TYPE,
        /// <summary>A sound of the UI.</summary>
        UI
    }
}
