/*
 * A singleton that picks and plays background music and wraps AudioManager calls behind audio
 * config IDs. Init must run once: it caches the AudioManager and subscribes to stage switches,
 * level difficulty changes, season updates and message queue changes. The first three events call
 * PlayCurrentMusic directly, and the queue event reaches it only for relevant messages.
 * PlayCurrentMusic picks a music ID from the current stage and scene, stops the previous track and
 * starts the new one looping. playMusicID holds the last chosen track and is shared with the
 * main-music fade helpers. The ID-based methods look up an AudioConfig through ConfigManager and
 * pass its path and type to AudioManager.
 */
using HonorCore.Config;
using HonorCore.Enent;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.Audio;
using System;
using UnityEngine;


namespace GameLib
{
    public class GameAudioManager
    {
        private static GameAudioManager mInst;
        /// <summary>
        /// Created on first access. The private constructor leaves this property as the only way to
        /// get an instance.
        /// </summary>
        public static GameAudioManager Inst { get { if (mInst == null) { mInst = new GameAudioManager(); } return mInst; } }
        public void Init()
        {
            // Until this runs, mAudioManager is null: the play, stop and fade methods return
            // false, and the StopAll and Clear methods do nothing.
            mAudioManager = AppMain.Instance.GetManager<AudioManager>();
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.SwitchStage, PlayCurrentMusic);
            AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, PlayBGMusicEnemyEvent);
            AppMain.Instance.GlobalEvent.AddEvent(eName.FB_LevelDifChange, PlayCurrentMusic);

            AppMain.Instance.GlobalEvent.AddEvent(eName.Season_Update, PlayCurrentMusic);
        }

        private void PlayBGMusicEnemyEvent(params object[] _Args)
        {
            // When arguments are given, music is refreshed only if they describe an army arriving
            // for this player, from this server or another. Null or empty arguments always
            // refresh.
            if(_Args != null && _Args.Length > 0)
            {
                if (!CityEarlyWarningModel.Inst.IsArmyEndForMe(_Args) && !CityEarlyWarningModel.Inst.IsOtherServerArmyEndForMe(_Args))
                {
                    return;
                }
            }
            // Both warning collections are updated before PlayCurrentMusic runs its enemy checks.
            CityEarlyWarningModel.Inst.UpdateNeedDic();
            CityEarlyWarningModel.Inst.UpdateOtherNeedDic();
            PlayCurrentMusic();
        }

        public void PlayGuideMapMusic()
        {
            // Plays without looping and leaves playMusicID untouched, so PlayCurrentMusic will not
            // stop this track through oldID.
            bool haveEnemy = CityEarlyWarningModel.Inst.HasEnemyEndForMe() || CityEarlyWarningModel.Inst.HasOtherServerEnemyEndForMe();
            long id = haveEnemy ? 61L : SeasonModel.Instance.GetCurSeasonConfig().mapAudioPath;
            PlayAudioByID(id);
        }

        /// <summary>
        /// Zero means no main track is chosen.
        /// </summary>
        public long mainMusic { get { return playMusicID; } }

        /// <summary>
        /// 改变主场音乐
        /// </summary>
        /// <param name="per"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public bool FadeChangeMainBg(float per,float time)
        {
            // With no current track there is nothing to change, so this returns false without a
            // config lookup.
            if(playMusicID==0)
                return false;
            return FadeChangeAudioById(playMusicID, true, per, time);
        }
        /// <summary>
        /// 重置主场音乐
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public bool FadeResetMainBg(float time)
        {
            if (playMusicID == 0)
                return false;
            return FadeResetAudioById(playMusicID, true, time);
        }

        private void PlayCurrentMusic(params object[] _Args)
        {
            SceneType sceneType = AppMain.Instance.GetManager<StageManager>().CurSceneType;
            StageConfig curConfig = AppMain.Instance.GetManager<StageManager>().currentStage.config;
            // Captured before the branches so the previous track can still be stopped once the new
            // ID is picked.
            long oldID = playMusicID;
            if (curConfig.ParentComponent == Def.eWindowType.LevelWindow.ToString())
            {
                //副本界面
                switch (LevelModel.Instance.CurrentDiffcultyType)
                {
                    // Difficulty types other than these two leave playMusicID unchanged, so the
                    // same track is stopped and started again below.
                    case LevelDifficultyType.Normal:
                        playMusicID = 62L;
                        break;
                    case LevelDifficultyType.Difficulty:
                        playMusicID = 63L;
                        break;
                    default:
                        break;
                }
            }
            else if (curConfig.ParentComponent == Def.eWindowType.TS_LoginPage.ToString())
            {
                //登陆界面
                playMusicID = 56L;
                // Every music track is stopped. The old ID is then stopped again and ID 56 is
                // started below.
                StopAllMusic();
            }
            else if (curConfig.ParentComponent == Def.eWindowType.RoleSelectPage.ToString())
            {
                //选角界面
                playMusicID = 67L;
            }
            else
            {
                // Reached only when the stage's parent is not the level, login or role-select
                // window.
                switch (sceneType)
                {
                    case SceneType.MainGame:
                        //主城界面
                        if (CityEarlyWarningModel.Inst.HasEnemyEndForMe() || CityEarlyWarningModel.Inst.HasOtherServerEnemyEndForMe())
                        {
                            playMusicID = 61L;
                        }
                        else
                        {
                            playMusicID = SeasonModel.Instance.GetCurSeasonMainAudioPath();
                        }
                        break;
                    case SceneType.MapView:
                        //大地图界面
                        if (CityEarlyWarningModel.Inst.HasEnemyEndForMe() || CityEarlyWarningModel.Inst.HasOtherServerEnemyEndForMe())
                        {
                            playMusicID = 61L;
                        }
                        else if((curConfig.ParentComponent).Equals(Def.eWindowType.DetailMiniMapWindow.ToString()))
                        {
                            // On the map, the detail mini-map window plays no music: the old track
                            // is stopped and nothing new starts.
                            playMusicID = 0;
                        }
                        else
                        {
                            playMusicID = 10039;
                        }
                        break;
                    case SceneType.Battle:
                        //战斗中
                        playMusicID = 0;
                        break;
                    default:
                        break;
                }
            }
            // Runs even when the ID has not changed. Old 61 and new 61 means the track is stopped
            // and then started again. Both calls pass isLoop true.
            if (oldID != 0)
                StopAudioByID(oldID, true);
            if (playMusicID != 0)
                PlayAudioByID(playMusicID, true);
        }

        private AudioManager mAudioManager;
        private long playMusicID = 0;

        #region 同为IDManager管理的一些接口

        /// <summary>
        /// 播放音效
        /// </summary>
        /// <param name="_ID"></param>
        /// <param name="isLoop">是否需要循环</param>
        /// <param name="v"></param>
        /// <returns></returns>
        public bool PlayAudioByID(long _ID, bool isLoop = false, float? v = null)
        {
            // A missing config or an empty path returns false before the AudioManager is checked.
            AudioConfig curConfig = ConfigManager.Instance.GetConfigFromDic<AudioConfig>(_ID);
            if (curConfig == null || string.IsNullOrEmpty(curConfig.path))
                return false;
            if (mAudioManager == null)
                return false;
            // isLoop defaults to false for one-shot sounds, and v is passed through unchanged,
            // including null.
            return mAudioManager.PlayAudio(curConfig.path, curConfig.type, isLoop, null, ELoadType.Default,v);
        }

        /// <summary>
        /// 停止音效
        /// </summary>
        /// <param name="_ID"></param>
        /// <param name="isLoop"></param>
        /// <returns></returns>
        public bool StopAudioByID(long _ID, bool isLoop = false)
        {
            AudioConfig curConfig = ConfigManager.Instance.GetConfigFromDic<AudioConfig>(_ID);
            if (curConfig == null || string.IsNullOrEmpty(curConfig.path))
                return false;
            if (mAudioManager == null)
                return false;
            return mAudioManager.StopAudio(curConfig.path, curConfig.type, isLoop, true);
        }
        /// <summary>
        /// 预缓存音效资源
        /// </summary>
        /// <param name="sid"></param>
        public void CacheAudioById(long sid)
        {
            AudioConfig curConfig = ConfigManager.Instance.GetConfigFromDic<AudioConfig>(sid);
            // IDs with no config or an empty path are ignored silently. This also holds in
            // ReleaseAudioById.
            if (curConfig != null && !string.IsNullOrEmpty(curConfig.path))
            {
                ResourceTool.LoadObj(curConfig.path, ELoadType.Default);
            }
        }
        /// <summary>
        /// 释放音效资源
        /// </summary>
        /// <param name="sid"></param>
        public void ReleaseAudioById(long sid)
        {
            AudioConfig curConfig = ConfigManager.Instance.GetConfigFromDic<AudioConfig>(sid);
            if (curConfig != null && !string.IsNullOrEmpty(curConfig.path))
            {
                ResourceTool.ReleaseObj(curConfig.path);
            }
        }

        #endregion

        #region 同为AudioManager管理的一些接口
        /// <summary>
        /// 停止全部音乐
        /// </summary>
        /// <param name="fadeOutTime"></param>
        public void StopAllMusic(float fadeOutTime = 0)
        {
            if (mAudioManager != null)
                mAudioManager.StopAllMusic(fadeOutTime);
        }
        /// <summary>
        /// 停止全部音效
        /// </summary>
        /// <param name="fadeOutTime"></param>
        public void StopAllSound(float fadeOutTime = 0)
        {
            if (mAudioManager != null)
                mAudioManager.StopAllSound(fadeOutTime);
        }

        /// <summary>
        /// 清理所有音频资源，在切换登陆界面和选角界面时
        /// </summary>
        public void ClearAllAudio()
        {
            if (mAudioManager != null)
                mAudioManager.ClearAllAudio();
        }

        public void StopAudioByType(SLGAudioType type)
        {
            if (mAudioManager != null)
                mAudioManager.StopAllByType(type);
        }
        /// <summary>
        /// 根据id渐变改变音频的播放加速比例
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="changePer"></param>
        /// <param name="changeTime"></param>
        /// <returns></returns>
        public bool FadeChangeAudioById(long sid,bool isLoop,float changePer, float changeTime) 
        {
            // Both the change ratio and the fade time are passed on to AudioManager unchanged.
            AudioConfig curConfig = ConfigManager.Instance.GetConfigFromDic<AudioConfig>(sid);
            if (curConfig == null || string.IsNullOrEmpty(curConfig.path))
                return false;
            if (mAudioManager == null)
                return false;
            return mAudioManager.FadeChangeAudio(curConfig.path,curConfig.type,isLoop,changePer, changeTime);
        }
        /// <summary>
        /// 重置播放音频的音调速度
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="changeTime"></param>
        /// <returns></returns>
        public bool FadeResetAudioById(long sid,bool isLoop, float changeTime) 
        {
            AudioConfig curConfig = ConfigManager.Instance.GetConfigFromDic<AudioConfig>(sid);
            if (curConfig == null || string.IsNullOrEmpty(curConfig.path))
                return false;
            if (mAudioManager == null)
                return false;
            return mAudioManager.FadeResetAudio(curConfig.path,curConfig.type, isLoop,changeTime);
        }
        #endregion

        private GameAudioManager() { }

        public void Dispose()
        {
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.SwitchStage, PlayCurrentMusic);
            AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, PlayBGMusicEnemyEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.FB_LevelDifChange, PlayCurrentMusic);

            AppMain.Instance.GlobalEvent.RemoveEvent(eName.Season_Update, PlayCurrentMusic);
            // Clearing mInst makes the next Inst build a fresh instance, which needs Init again
            // before it can play anything.
            mInst = null;
        }

    }
}
