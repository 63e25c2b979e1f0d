// Stand-in for DOTween's Tween (DG.Tweening): a running animation. Here a tween does not move over
// time: on the frame after it was made (or played) it takes its end value and completes.
namespace DG.Tweening
{
    /// <summary>
    /// The life of a tween: made (playing) -> on the next frame OnStart, the end value, OnUpdate,
    /// OnStepComplete and OnComplete -> killed (OnKill) unless SetAutoKill(false). An infinitely
    /// looping tween takes its end value but never completes. A paused tween waits for Play.
    /// </summary>
    public abstract partial class Tween
    {
        internal object target;
        internal object id;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.Linear;
        internal bool autoKill = true;
        internal bool isIndependentUpdate;
        internal bool started;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool isKilled;
        /// <summary>Part of a sequence: the sequence runs it.</summary>
        internal Sequence owner;

        internal TweenCallback onStart;
        internal TweenCallback onUpdate;
        internal TweenCallback onStepComplete;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;
        internal TweenCallback onPause;
        internal TweenCallback onRewind;

        /// <summary>Speed of the tween (kept; tweens here take one step).</summary>
        public float timeScale = 1f;

        protected Tween()
        {
            DOTween.Add(this);
        }

        /// <summary>Puts the animated values at the given fraction of the way (0 start, 1 end).</summary>
        internal abstract void ApplyProgress(float fraction);

        /// <summary>Reads the start values (once, when the tween first runs).</summary>
        internal virtual void Startup()
        {
        }

        internal void EnsureStarted()
        {
            if (!started)
            {
                started = true;
                Startup();
                if (onStart != null)
                {
                    onStart();
                }
            }
        }

        /// <summary>One frame of a playing tween: it goes to its end and completes.</summary>
        internal void Step()
        {
            if (isKilled || !isPlaying || isComplete || owner != null)
            {
                return;
            }
            if (loops < 0)
            {
                EnsureStarted();
                ApplyProgress(1f);
                if (onUpdate != null)
                {
                    onUpdate();
                }
                isPlaying = false;
                return;
            }
            CompleteNow(true);
        }

        /// <summary>Takes the end value and completes (calling the callbacks when asked).</summary>
        internal void CompleteNow(bool callbacks)
        {
            if (isKilled || isComplete)
            {
                return;
            }
            EnsureStarted();
            ApplyProgress(loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0 ? 0f : 1f);
            isComplete = true;
            isPlaying = false;
            if (callbacks)
            {
                if (onUpdate != null)
                {
                    onUpdate();
                }
                if (onStepComplete != null)
                {
                    onStepComplete();
                }
                if (onComplete != null)
                {
                    onComplete();
                }
            }
            if (autoKill && owner == null)
            {
                Kill();
            }
        }

        /// <summary>Back to the start values, paused (OnRewind is called).</summary>
        internal virtual void RewindNow()
        {
            if (started)
            {
                ApplyProgress(0f);
            }
            isComplete = false;
            isPlaying = false;
            if (onRewind != null)
            {
                onRewind();
            }
        }

        internal void Kill()
        {
            if (isKilled)
            {
                return;
            }
            isKilled = true;
            isPlaying = false;
            DOTween.Remove(this);
            if (onKill != null)
            {
                onKill();
            }
        }
    }
}
