// Stand-in for Unity's AudioClip (UnityEngine): a sound asset; placeholders are silent and 0 s long.
namespace UnityEngine
{
    public sealed partial class AudioClip : Object
    {
        public float length { get; internal set; }
    }
}
