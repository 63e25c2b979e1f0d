/*
 * Plays the sound tied to a battle effect prefab path, using config rows that map a path to an
 * audio config id and a delay. PlayEffectAudio builds a static path lookup on its first call. It
 * then drops repeats of the same path that arrive too close to the previous call, and passes the
 * rest to _playEffectAudio. That method plays the sound at once or schedules it on a timer.
 */
using System.Collections.Generic;

using HonorCore.Config;
using HonorCore.Time;
//此配置用于战场中的特效，为了战场性能设置的配置表
//后期也可以用到ui，和scene特效中，使用前需要确定资源路径是否一样
namespace GameLib
{
    public class BattleEffectAudioConfig:Config
    {
        public readonly string PerfabPath;
        public readonly long AudioConfigId;
        public readonly float Delaytime;

        /// <summary>
        /// Filled on the first PlayEffectAudio call. Rows with an empty PerfabPath are skipped, and
        /// when two rows share a path the first one listed is kept.
        /// </summary>
        private static Dictionary<string, BattleEffectAudioConfig> _battleAudioDic;
        private static int _lastFrame = 0;
        private static HashSet<string> _lastPathSet = new HashSet<string>();
        public static void PlayEffectAudio(string path)
        {
            if (_battleAudioDic == null)
            {
                _battleAudioDic = new Dictionary<string, BattleEffectAudioConfig>();
                List<BattleEffectAudioConfig> list = new List<BattleEffectAudioConfig>();
                ConfigManager.Instance.GetConfigDic( list);
                for (int i = 0; i < list.Count; i++)
                {
                    if (!string.IsNullOrEmpty(list[i].PerfabPath) && !_battleAudioDic.ContainsKey(list[i].PerfabPath))
                    {
                        _battleAudioDic.Add(list[i].PerfabPath, list[i]);
                    }
                }
            }

            // A gap under 2 means the same frame as the previous call or the next frame. Because
            // _lastFrame moves on every call, steady calls keep the window open. Example: path A
            // at frames 10 and 11 plays once, and at frame 13 the set is cleared and A plays
            // again.
            if (UnityEngine.Time.frameCount - _lastFrame < 2)
            {
                if (!_lastPathSet.Contains(path))
                {
                    _lastPathSet.Add(path);
                    _playEffectAudio(path);
                }
            }
            else
            {
                _lastPathSet.Clear();
                _playEffectAudio(path);
                _lastPathSet.Add(path);
            }
            _lastFrame = UnityEngine.Time.frameCount;
        }

        /// <summary>
        /// Paths with no row do nothing. A Delaytime of exactly 0 plays immediately; any other
        /// value goes through TimerManager with that delay.
        /// </summary>
        static void _playEffectAudio(string path)
        {
            BattleEffectAudioConfig cfg;
            if (_battleAudioDic.TryGetValue(path, out cfg))
            {
                if (cfg.Delaytime == 0f)
                {
                    GameAudioManager.Inst.PlayAudioByID(cfg.AudioConfigId);
                }
                else
                {
                    TimerManager.AddTimer(cfg.Delaytime, () => { GameAudioManager.Inst.PlayAudioByID(cfg.AudioConfigId); });
                }
            }
        }
    }
}
