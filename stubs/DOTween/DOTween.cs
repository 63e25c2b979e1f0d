// Stand-in for DOTween's DOTween (DG.Tweening): makes tweens and sequences and keeps the playing
// ones, which a hidden runner object steps once a frame through the Unity stand-in's loop.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static partial class DOTween
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();
        private static DOTweenRunner s_Runner;

        internal static void Add(Tween tween)
        {
            s_Tweens.Add(tween);
            if (s_Runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                s_Runner = go.AddComponent<DOTweenRunner>();
            }
        }

        internal static void Remove(Tween tween)
        {
            s_Tweens.Remove(tween);
        }

        /// <summary>Steps every tween that was playing when the frame began.</summary>
        internal static void Update()
        {
            foreach (Tween tween in s_Tweens.ToArray())
            {
                // Step here brings a playing tween straight to its end and completes it within
                // this one frame, unlike DOTween, which moves a tween forward by each frame's
                // elapsed time across its duration.
                tween.Step();
            }
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener.Create(null, getter, setter, endValue, duration, Mathf.Lerp);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Tweener.Create(null, getter, setter, endValue, duration, (a, b, t) => (int)System.Math.Round(a + (b - a) * t));
        }

        public static Tweener To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration)
        {
            return Tweener.Create(null, getter, setter, endValue, duration, (a, b, t) => (long)System.Math.Round(a + (b - a) * (double)t));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Tweener.Create(null, getter, setter, endValue, duration, Vector3.Lerp);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Tweener.Create(null, getter, setter, endValue, duration, Color.Lerp);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>Kills the tweens of the target (completing them first when asked); returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween tween in s_Tweens.ToArray())
            {
                if (Equals(tween.target, targetOrId) || Equals(tween.id, targetOrId))
                {
                    if (complete)
                    {
                        tween.CompleteNow(true);
                    }
                    tween.Kill();
                    count++;
                }
            }
            return count;
        }
    }
}
