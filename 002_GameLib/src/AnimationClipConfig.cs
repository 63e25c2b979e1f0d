using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// Table row naming an animation clip (Game/AnimationClipConfig); the client reads only the
    /// ids.
    /// </summary>
    public class AnimationClipConfig : Config
    {
    }
}
