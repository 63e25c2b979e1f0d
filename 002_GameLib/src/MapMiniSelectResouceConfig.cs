/*
 * Config row pairing a min and max level with a comma-separated list of resource levels.
 */
using System.Collections.Generic;
using HonorCore.Config;

namespace GameLib
{
    internal class MapMiniSelectResouceConfig : Config
    {
        /// <summary>
        /// Parses resouceLv into a new list on every call, e.g. "1,3,5" gives [1, 3, 5]; a blank or
        /// non-numeric entry makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public List<int> GetResLv()
        {
            string[] lv = resouceLv.Split(',');
            List<int> result = new List<int>();
            for (int i = 0; i < lv.Length; i++)
            {
                result.Add(System.Convert.ToInt32(lv[i]));
            }

            return result;
        }

        public readonly int minLv;
        public readonly int maxLv;
        public readonly string resouceLv;
    }
}
