/*
 * Config row mapping an entry to an audio path and an SLGAudioType, which defaults to
 * ACT_DEV_BY_TYPE.
 */
using HonorCore.Config;
using HonorFore.Audio;

namespace GameLib
{
    public class AudioConfig:Config
    {
       public readonly string path;
       public readonly SLGAudioType type = SLGAudioType.ACT_DEV_BY_TYPE;
    }
}
