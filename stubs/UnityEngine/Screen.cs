// Stand-in for Unity's Screen (UnityEngine): a fixed 1280x720 screen that never sleeps.
namespace UnityEngine
{
    public static partial class Screen
    {
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }

        public static int sleepTimeout { get; set; }
    }
}
