// Stand-in for Unity's Debug (UnityEngine): the log, written to the console (errors to stderr).
using System;

namespace UnityEngine
{
    public static partial class Debug
    {
        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }
}
