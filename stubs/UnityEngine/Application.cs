// Stand-in for Unity's Application (UnityEngine): the running player (not the editor) on the host's
// platform; Quit() only asks EngineLoop to stop.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static partial class Application
    {
        private static int s_TargetFrameRate = -1;

        /// <summary>Frames a second EngineLoop runs at; -1 (not set) means 30.</summary>
        public static int targetFrameRate
        {
            get { return s_TargetFrameRate; }
            set { s_TargetFrameRate = value; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>The folder of the running program.</summary>
        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
        }

        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
        }

        internal static void Reset()
        {
            s_TargetFrameRate = -1;
        }
    }
}
