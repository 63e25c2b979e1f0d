// Stand-in for Unity's SleepTimeout (UnityEngine): values for Screen.sleepTimeout.
namespace UnityEngine
{
    public sealed partial class SleepTimeout
    {
        public const int NeverSleep = -1;
    }
}
