// Replacement of the HonorCore logger (outside framework): writes leveled messages to the console.
using System;
using System.Text;

namespace HonorCore
{
    /// <summary>
    /// Leveled log. Each call joins its arguments with spaces and writes one line; errors and
    /// warnings go to the error stream.
    /// </summary>
    public static partial class Log
    {
        public static void Debug(params object[] args)
        {
            Write(0, "DEBUG", args);
        }

        public static void Info(params object[] args)
        {
            Write(1, "INFO", args);
        }

        public static void Warning(params object[] args)
        {
            Write(2, "WARN", args);
        }

        public static void Error(params object[] args)
        {
            Write(3, "ERROR", args);
        }

        /// <summary>Writes the arguments as an error when the condition is false.</summary>
        public static void Assert(bool condition, params object[] args)
        {
            if (!condition)
            {
                Write(3, "ASSERT", args);
            }
        }

        private static void Write(int level, string name, object[] args)
        {
            StringBuilder sb = new StringBuilder();
            if (args != null)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(' ');
                    }
                    sb.Append(args[i] == null ? "null" : args[i].ToString());
                }
            }
            string text = sb.ToString();
            string line = "[" + name + "] " + text;
            if (level >= 2)
            {
                Console.Error.WriteLine(line);
            }
            else
            {
                Console.WriteLine(line);
            }
        }
    }
}
