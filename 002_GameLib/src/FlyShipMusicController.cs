/*
 * Plays two sounds for a scene object: a looping ship sound picked from the Animator's current
 * clip, and a kuangche sound that an animation event arms. Each frame OnUpdate calls UpdatePos. If
 * the main page window is not showing, UpdatePos stops both sounds. Otherwise it calls PlayMusic
 * with the transform to track. PlayMusic turns that transform's screen position into a 0–1 volume
 * and passes it to _PlayShipAudio. _PlayShipAudio loads a clip from its AudioConfig path only when
 * the id changes, and reuses an AudioSource it adds the first time. The isPlayingKuangcheMusic
 * flag is set by a delayed timer from AniEventPlayKuangcheMusic and cleared by a timer one clip
 * length long.
 */
using UnityEngine;
using HonorCore.Time;
using HonorCore.Config;
using HonorFore.Audio;
using System;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
    public class FlyShipMusicController : HonorFore.App.MonoSwitch
    {
        /// <summary>
        /// Bone found under the grandparent in OnStart. Its screen position sets the kuangche
        /// volume. When it is null, the kuangche sound is skipped both in UpdatePos and in the
        /// animation event timer.
        /// </summary>
        private Transform chuangche;
        private Animator anim;
        /// <summary>
        /// Screen margin in pixels, set to 200 in OnStart. PlayMusic scales it by 1.3 for the ship
        /// sound (260 px) and by 0 for kuangche, so only the ship sound can be heard slightly off
        /// screen.
        /// </summary>
        private int distance_OutScreen;

        /// <summary>
        /// Added to this GameObject on the first successful load for each channel and reused for
        /// every later clip. It stays null until then, which is why the Stop methods use ?. and are
        /// safe to call before any load.
        /// </summary>
        private AudioSource audioShipSource;
        private AudioSource audioKuangcheSource;
        /// <summary>
        /// Id of the clip last assigned to each source; 0 means none yet. When the requested id
        /// matches, _PlayShipAudio skips loading and only resumes playback or updates the volume.
        /// </summary>
        private int curShipMusicID = 0;
        private int curKuangchaMusicID = 0;

        /// <summary>
        /// True from the animation event's delay until a timer one clip length after playback
        /// starts. While it is true, UpdatePos calls PlayMusic for kuangche on every frame.
        /// </summary>
        private bool isPlayingKuangcheMusic;
        
        protected override void OnStart()
        {
            base.OnStart();
            anim = transform.GetComponent<Animator>();
            // The path is resolved from the grandparent, so this component has to sit two levels
            // below the object that holds "ani/ZC_kuangche/Bone001". Find yields null when the
            // path is absent.
            chuangche = transform.parent.parent.Find("ani/ZC_kuangche/Bone001");
            distance_OutScreen = 200;
            
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            UpdatePos();
            
        }

        public void UpdatePos()
        {
            // Off the main page, both sources are stopped on every frame and nothing else runs.
            // Volume tracking resumes only once the page is current again.
            if (ShowWindowManager.Instance.CurrentWindow != Def.eWindowType.TS_MainPage)
            {
                StopKuangcheMusic(); //关闭矿车音效
                StopShipMusic();
                return;
            }
            
            // Reads the first clip playing on Animator layer 0. Clip fei_yangfan maps to id 300026
            // and fei_yidong to 300033, both looping on the ship channel. Any other clip stops the
            // ship sound.
            if (anim.GetCurrentAnimatorClipInfo(0)[0].clip.name == "fei_yangfan")
            {
                PlayMusic(300026, true, transform, true);
                
            }
            // Music 2
            else if (anim.GetCurrentAnimatorClipInfo(0)[0].clip.name == "fei_yidong")
            {
                PlayMusic(300033, true, transform, true);
            }
            else
            {
                StopShipMusic();
            }
            // isShip false selects the kuangche source and a zero margin, so the sound is silent
            // as soon as the bone leaves the screen.
            if (isPlayingKuangcheMusic && chuangche != null)
            {
                PlayMusic(300027, false, chuangche, false);
            }
        }
        

        /// <summary>
        /// 停止飞船音乐
        /// </summary>
        public void StopShipMusic()
        {
            audioShipSource?.Stop();
        }

        /// <summary>
        /// 停止矿车音乐
        /// </summary>
        public void StopKuangcheMusic()
        {
            audioKuangcheSource?.Stop();
        }

        /// <summary>
        /// Resolves musicId to a path through AudioConfig and returns silently when there is no
        /// config or the path is empty. isShip picks which source and which id field are used. For
        /// the id already on the source, it only restarts a stopped source and sets the volume. For
        /// any other id, AorLoadObj loads the clip asynchronously. The callback then creates the
        /// source if needed, swaps the clip, sets the volume, plays, and records the id.
        /// </summary>
        private void _PlayShipAudio(float volume, int musicId, bool isLoop, bool isShip)
        {
            AudioConfig audioConfig = ConfigManager.Instance.GetConfigFromDic<AudioConfig>(musicId);
            string path = audioConfig != null ? audioConfig.path : "";
            AudioManager audioManager = Main.Inst.GetManager<AudioManager>();
            if (string.IsNullOrEmpty(path))
            {
                return;
                
            }
            if (isShip)
            {
                if (audioShipSource != null && curShipMusicID == musicId)
                {
                    if (!audioShipSource.isPlaying)
                        audioShipSource.Play();
                    // The volume is written only while the global SoundVolume is above the
                    // threshold, so with sound muted the source keeps its previous volume.
                    if (audioManager.SoundVolume > 0.001f)
                        audioShipSource.volume = volume;
                }
                else
                {
                    AorLoadObj(path, delegate (UnityEngine.Object audio)
                    {
                        // The Unity null check on this drops loads that finish after the component
                        // has been destroyed.
                        if (audio == null || this == null)
                            return;
                        if (audioShipSource == null)
                        {
                            audioShipSource = gameObject.AddComponent<AudioSource>();
                            // loop is set only when the source is created, so isLoop in later
                            // calls does not change it.
                            audioShipSource.loop = isLoop;
                        }
                        audioShipSource.clip = audio as AudioClip;
                        if (audioManager.SoundVolume > 0.01f)
                        {
                            audioShipSource.volume = volume;
                        }
                        audioShipSource.Play();
                        // The id is stored only after the load returns. Until then, each frame
                        // requesting the same id takes the load branch again.
                        curShipMusicID = musicId;

                    }, ELoadType.Default);
                }
            }
            else
            {
                if (audioKuangcheSource != null && curKuangchaMusicID == musicId)
                {
                    if (!audioKuangcheSource.isPlaying)
                    {
                        audioKuangcheSource.Play();
                        // Each restart arms a timer one clip length long that clears
                        // isPlayingKuangcheMusic, so UpdatePos stops asking for the sound once the
                        // clip has run through.
                        TimerManager.AddTimer(audioKuangcheSource.clip.length, () =>
                            {
                                if (this == null || audioKuangcheSource == null)
                                    return;
                                isPlayingKuangcheMusic = false;
                            });
                    }
                    if (audioManager.SoundVolume > 0.001f)
                        audioKuangcheSource.volume = volume;
                }
                else
                {
                    AorLoadObj(path, delegate (UnityEngine.Object audio)
                    {
                        if (audio == null || this == null)
                            return;
                        if (audioKuangcheSource == null)
                        {
                            audioKuangcheSource = gameObject.AddComponent<AudioSource>();
                            audioKuangcheSource.loop = isLoop;
                        }
                        audioKuangcheSource.clip = audio as AudioClip;
                        // The clear timer is started in the same callback that calls Play, so it
                        // expires when the first pass of the clip ends.
                        var delay = audioKuangcheSource.clip.length;
                        TimerManager.AddTimer(delay, () =>
                            {
                                if (this == null || audioKuangcheSource == null)
                                    return;
                                isPlayingKuangcheMusic = false;
                            });
                        if (audioManager.SoundVolume > 0.01f)
                        {
                            audioKuangcheSource.volume = volume;
                        }
                        audioKuangcheSource.Play();
                        curKuangchaMusicID = musicId;
                    }, ELoadType.Default);
                }
            }
        }

        /// <summary>
        /// Volume comes from screen position. It is 0 outside the screen grown by disNear on each
        /// side. Inside, it falls linearly with distance from the centre, from 1 at the centre to 0
        /// at the grown corner. Example for the ship on 1920×1080 with disNear 260: max distance =
        /// sqrt(800² + 1220²) ≈ 1459. A point at (1460, 540) is 500 px from the centre, so d ≈ 1 −
        /// 500/1459 ≈ 0.66.
        /// </summary>
        public void PlayMusic(int id, bool isLoop, Transform trans, bool isShip)
        {
            // WorldToScreenPoint returns a Vector3; storing it in a Vector2 keeps only x and y.
            Vector2 pos = MainGameController.Instance.sceneView.sceneCamera.WorldToScreenPoint(trans.position);
            float d = 0;
            int width = Screen.width;
            int height = Screen.height;
            float disNear = (isShip ? 1.3f : 0) * distance_OutScreen;
            if (pos.x < -disNear || pos.x > width + disNear || pos.y < -disNear || pos.y > height + disNear)
            {
                d = 0;
            }
            else
            {
                var distanceSq = Math.Pow(width / 2f - pos.x, 2) + Math.Pow(height / 2f - pos.y, 2);
                var maxDistanceSq = Math.Pow(height / 2f + disNear, 2) + Math.Pow(width / 2f + disNear, 2);
                d = 1 - (float)(Math.Sqrt(distanceSq) / Math.Sqrt(maxDistanceSq));
            }
            Mathf.Clamp(d, 0, 1);

            _PlayShipAudio(d, id, isLoop, isShip);
        }

        /// <summary>
        /// Animator的event播放矿车音效
        /// </summary>
        public void AniEventPlayKuangcheMusic(float delyTime = 0)
        {
            // Sets the flag after delyTime seconds rather than at once. The next UpdatePos then
            // starts the sound. The timer callback does nothing if the component was destroyed or
            // the bone was not found.
            TimerManager.AddTimer(delyTime, () =>
            {
                if (this == null || chuangche == null)
                    return;
                isPlayingKuangcheMusic = true;
            });
        }
    }
}
