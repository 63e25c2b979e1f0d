// Stand-in for Unity's PlayerPrefs (UnityEngine): saved preferences, kept in memory.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this static dictionary while the process runs; Unity's PlayerPrefs
        /// writes them to disk, so they survive between runs.
        /// </summary>
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return s_Values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            s_Values[key] = value;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object value;
            return s_Values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            s_Values[key] = value;
        }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            return s_Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static void SetString(string key, string value)
        {
            s_Values[key] = value;
        }

        public static void DeleteKey(string key)
        {
            s_Values.Remove(key);
        }

        internal static void Reset()
        {
            s_Values.Clear();
        }
    }
}
