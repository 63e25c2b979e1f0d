/*
 * Maps an effect prefab path to position, rotation and scale offsets stored in config rows.
 * GetConfig builds a static path lookup on first use, then returns the row for a path or null.
 */
using System.Collections.Generic;

using HonorCore.Config;
namespace GameLib
{
    public class EffectOffsetConfig:Config
    {
        public readonly string Path;
        public readonly float XPosOffset;
        public readonly float YPosOffset;
        public readonly float ZPosOffset;
        public readonly float XEulerAngleOffset;
        public readonly float YEulerAngleOffset;
        public readonly float ZEulerAngleOffset;
        public readonly float XScaleOffset;
        public readonly float YScaleOffset;
        public readonly float ZScaleOffset;
        
        /// <summary>
        /// Filled on the first GetConfig call, skipping rows with an empty Path. Two rows with the
        /// same Path make Dictionary.Add throw.
        /// </summary>
        private static Dictionary<string, EffectOffsetConfig> _effectPathDic;
        public static EffectOffsetConfig GetConfig(string path)
        {
            if (_effectPathDic == null)
            {
                _effectPathDic = new Dictionary<string, EffectOffsetConfig>();
                List<EffectOffsetConfig> list = new List<EffectOffsetConfig>();
                ConfigManager.Instance.GetConfigDic(list);
                for (int i = 0; i < list.Count; i++)
                {
                    if (!string.IsNullOrEmpty(list[i].Path))
                    {
                        _effectPathDic.Add(list[i].Path, list[i]);
                    }
                }
            }

            if (CheckConfig(path))
            {
                return _effectPathDic[path];
            }
            return null;
        }

        /// <summary>
        /// Reads the lookup directly, so GetConfig must have run at least once; until then
        /// _effectPathDic is null.
        /// </summary>
        public static bool CheckConfig(string path)
        {
            return _effectPathDic.ContainsKey(path);
        }
    }
}
