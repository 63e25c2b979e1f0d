// Stand-in for Unity's Time (UnityEngine): the game clock, advanced by EngineLoop a frame at a
// time. realtimeSinceStartup counts the frames' unscaled time (no wall clock), so runs repeat.
namespace UnityEngine
{
    public static partial class Time
    {
        private const float FixedDeltaTime = 0.02f;

        private static float s_DeltaTime;
        private static double s_Time;
        private static double s_FixedTime;
        private static double s_RealTime;
        private static int s_FrameCount;
        private static float s_TimeScale = 1f;
        private static bool s_InFixedStep;

        /// <summary>The game time the last frame took (the fixed step inside FixedUpdate).</summary>
        public static float deltaTime
        {
            get { return s_InFixedStep ? FixedDeltaTime : s_DeltaTime; }
        }

        public static float time
        {
            get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)s_RealTime; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void BeginFrame(float unscaledDelta)
        {
            s_FrameCount++;
            s_RealTime += unscaledDelta;
            s_DeltaTime = unscaledDelta * s_TimeScale;
            s_Time += s_DeltaTime;
        }

        /// <summary>True when a fixed step (0.02 s of game time) is due; inside it time is the step's time.</summary>
        internal static bool BeginFixedStep()
        {
            if (s_FixedTime + FixedDeltaTime > s_Time + 1e-6)
            {
                return false;
            }
            s_FixedTime += FixedDeltaTime;
            s_InFixedStep = true;
            return true;
        }

        internal static void EndFixedStep()
        {
            s_InFixedStep = false;
        }

        internal static void Reset()
        {
            s_DeltaTime = 0f;
            s_Time = 0f;
            s_FixedTime = 0f;
            s_RealTime = 0f;
            s_FrameCount = 0;
            s_TimeScale = 1f;
            s_InFixedStep = false;
        }
    }
}
