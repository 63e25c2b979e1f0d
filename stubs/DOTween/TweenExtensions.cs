// Stand-in for DOTween's TweenExtensions (DG.Tweening): controlling a tween once it is made.
namespace DG.Tweening
{
    public static partial class TweenExtensions
    {
        /// <summary>Plays a paused tween (it completes on the next frame).</summary>
        public static T Play<T>(this T t) where T : Tween
        {
            if (!t.isKilled && !t.isComplete)
            {
                t.isPlaying = true;
            }
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t.isPlaying && !t.isKilled)
            {
                t.isPlaying = false;
                if (t.onPause != null)
                {
                    t.onPause();
                }
            }
            return t;
        }

        public static void TogglePause(this Tween t)
        {
            if (t.isPlaying)
            {
                t.Pause();
            }
            else
            {
                t.Play();
            }
        }

        /// <summary>Kills the tween, completing it first when asked (no tween: nothing).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null)
            {
                return;
            }
            if (complete)
            {
                t.CompleteNow(true);
            }
            t.Kill();
        }

        /// <summary>Takes the end value now (calling the completion callbacks when asked).</summary>
        public static void Complete(this Tween t, bool withCallbacks = false)
        {
            t.CompleteNow(withCallbacks);
        }

        /// <summary>Back to the start and playing again.</summary>
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t.isKilled)
            {
                return;
            }
            t.RewindNow();
            t.isPlaying = true;
        }

        /// <summary>Back to the start, paused.</summary>
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (!t.isKilled)
            {
                t.RewindNow();
            }
        }

        /// <summary>Plays backwards: back to the start values.</summary>
        public static void PlayBackwards(this Tween t)
        {
            if (!t.isKilled)
            {
                t.EnsureStarted();
                t.RewindNow();
            }
        }

        /// <summary>
        /// Puts the tween at the time: at or past its end it completes; before that the values are
        /// put part of the way and the tween plays on (andPlay) or stays paused.
        /// </summary>
        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t.isKilled)
            {
                return;
            }
            if (to >= t.delay + t.duration && t.loops >= 0)
            {
                t.CompleteNow(true);
                return;
            }
            t.EnsureStarted();
            float fraction = t.duration > 0f ? UnityEngine.Mathf.Clamp01((to - t.delay) / t.duration) : 1f;
            t.ApplyProgress(fraction);
            t.isComplete = false;
            t.isPlaying = andPlay;
        }

        public static bool IsPlaying(this Tween t)
        {
            return !t.isKilled && t.isPlaying;
        }

        public static bool IsActive(this Tween t)
        {
            return !t.isKilled;
        }

        public static float Duration(this Tween t, bool includeLoops = true)
        {
            return t.duration;
        }
    }
}
