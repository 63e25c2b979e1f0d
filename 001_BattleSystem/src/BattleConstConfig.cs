/*
 * Battle constant values, read through a lazily cached static instance.
 */
using System;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable]
    public class BattleConstConfig : Config
    {
        public readonly double Defence;
        public readonly double SkillDefence;
        public readonly double Awaken;
        public readonly double Dodge;
        public readonly double Crit;

        private static BattleConstConfig _inst;
        /// <summary>
        /// Loads the entry with id 1 on the first call and caches it; a null result is not cached,
        /// so the next call tries again.
        /// </summary>
        public static BattleConstConfig Get()
        {
            if (_inst == null)
                _inst = ConfigManager.Instance.GetConfigFromDic<BattleConstConfig>(1);
            return _inst;
        }
    }
}
