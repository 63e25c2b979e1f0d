// Replacement of the HonorCore timer manager (outside framework): delayed and repeating calls on the main thread.
using System;
using System.Collections.Generic;

namespace HonorCore.Time
{
    /// <summary>
    /// Calls back after a delay, once or every interval. Timers advance only in Update, which
    /// the app calls once a frame on the main thread, so callbacks run there. A timer counts
    /// game time (scaled by UnityEngine.Time.timeScale), or real time when added with
    /// realTime = true. Adding the same callback again adds another timer; RemoveTimer removes
    /// every timer of the callback.
    /// </summary>
    public static partial class TimerManager
    {
        private sealed class Timer
        {
            public Action callBack;
            public float interval;
            public float left;
            public bool once;
            public bool realTime;
            public bool removed;
        }

        private static readonly List<Timer> _timers = new List<Timer>();
        private static float _lastRealTime = -1f;

        /// <summary>
        /// Calls the callback after time seconds: once when once is true, otherwise every time
        /// seconds until removed (at most once a frame).
        /// </summary>
        public static void AddTimer(float time, Action callBack, bool once = false, bool realTime = false)
        {
            if (callBack == null)
            {
                return;
            }
            _timers.Add(new Timer { callBack = callBack, interval = time, left = time, once = once, realTime = realTime });
        }

        /// <summary>Removes every timer of the callback (delegates compare by target and method).</summary>
        public static void RemoveTimer(Action callBack)
        {
            if (callBack == null)
            {
                return;
            }
            for (int i = _timers.Count - 1; i >= 0; i--)
            {
                if (_timers[i].callBack == callBack)
                {
                    _timers[i].removed = true;
                    _timers.RemoveAt(i);
                }
            }
        }

        /// <summary>Removes every timer.</summary>
        public static void Dispose()
        {
            for (int i = 0; i < _timers.Count; i++)
            {
                _timers[i].removed = true;
            }
            _timers.Clear();
        }

        /// <summary>
        /// Advances the timers by the frame's time and calls those that are due, in the order
        /// they were added. Called once a frame by the app's Update. A callback that throws does
        /// not stop the others; the first exception is thrown again after all have run.
        /// </summary>
        public static void Update()
        {
            float now = UnityEngine.Time.realtimeSinceStartup;
            float realDelta = _lastRealTime < 0f ? 0f : Math.Max(0f, now - _lastRealTime);
            _lastRealTime = now;
            float gameDelta = UnityEngine.Time.deltaTime;
            Exception first = null;
            Timer[] timers = _timers.ToArray();
            for (int i = 0; i < timers.Length; i++)
            {
                Timer timer = timers[i];
                if (timer.removed)
                {
                    continue;
                }
                timer.left -= timer.realTime ? realDelta : gameDelta;
                if (timer.left > 0f)
                {
                    continue;
                }
                if (timer.once)
                {
                    timer.removed = true;
                    _timers.Remove(timer);
                }
                else
                {
                    // The next call comes one interval after this one was due.
                    timer.left = Math.Max(timer.left + timer.interval, 0f);
                }
                try
                {
                    timer.callBack();
                }
                catch (Exception e)
                {
                    Log.Error("TimerManager: " + e);
                    if (first == null)
                    {
                        first = e;
                    }
                }
            }
            if (first != null)
            {
                throw new InvalidOperationException("A timer callback failed: " + first.Message, first);
            }
        }
    }
}
