// Stand-in for HonorFore's AudioManager (HonorFore.Audio): keeps which sounds play and the music
// and sound volumes; nothing is heard. Looping sounds count as music, the others as sounds.
using System.Collections.Generic;
using HonorCore.Misc;
using HonorFore.Asset;
using UnityEngine;

namespace HonorFore.Audio
{
    public partial class AudioManager : MonoBehaviour
    {
        private sealed partial class Playing
        {
            public string path;
            public SLGAudioType type;
            public bool loop;
            public float pitch = 1f;
        }

        private readonly List<Playing> _playing = new List<Playing>();

        public float MusicVolume { get; private set; } = 1f;

        public float SoundVolume { get; private set; } = 1f;

        public void SetMusicVolume(float volume)
        {
            MusicVolume = Mathf.Clamp01(volume);
        }

        public void SetSoundVolume(float volume)
        {
            SoundVolume = Mathf.Clamp01(volume);
        }

        /// <summary>Starts the sound at the path (false when there is none); a looping one plays once at a time.</summary>
        public bool PlayAudio(string path, SLGAudioType type, bool isLoop, CallBack callBack = null, ELoadType loadType = ELoadType.Default, float? volume = null)
        {
            if (string.IsNullOrEmpty(path) || Resources.Load(path) == null)
            {
                return false;
            }
            if (!isLoop || Find(path, type, true) == null)
            {
                _playing.Add(new Playing { path = path, type = type, loop = isLoop });
            }
            if (callBack != null)
            {
                callBack();
            }
            return true;
        }

        /// <summary>Stops the sound at the path; false when it was not playing.</summary>
        public bool StopAudio(string path, SLGAudioType type, bool isLoop, bool stopAll)
        {
            bool found = false;
            for (int i = _playing.Count - 1; i >= 0; i--)
            {
                Playing p = _playing[i];
                if (p.path == path && p.type == type && p.loop == isLoop)
                {
                    _playing.RemoveAt(i);
                    found = true;
                    if (!stopAll)
                    {
                        break;
                    }
                }
            }
            return found;
        }

        public void StopAllMusic(float fadeOutTime = 0f)
        {
            _playing.RemoveAll(p => p.loop);
        }

        public void StopAllSound(float fadeOutTime = 0f)
        {
            _playing.RemoveAll(p => !p.loop);
        }

        public void StopAllByType(SLGAudioType type)
        {
            _playing.RemoveAll(p => p.type == type);
        }

        /// <summary>Stops everything and lets the clips go.</summary>
        public void ClearAllAudio()
        {
            _playing.Clear();
        }

        /// <summary>Changes the playing sound's speed to the share given; false when it is not playing.</summary>
        public bool FadeChangeAudio(string path, SLGAudioType type, bool isLoop, float changePer, float changeTime)
        {
            Playing p = Find(path, type, isLoop);
            if (p == null)
            {
                return false;
            }
            p.pitch = changePer;
            return true;
        }

        /// <summary>Puts the playing sound back to its own speed; false when it is not playing.</summary>
        public bool FadeResetAudio(string path, SLGAudioType type, bool isLoop, float changeTime)
        {
            return FadeChangeAudio(path, type, isLoop, 1f, changeTime);
        }

        private Playing Find(string path, SLGAudioType type, bool isLoop)
        {
            return _playing.Find(p => p.path == path && p.type == type && p.loop == isLoop);
        }
    }
}
