// Stand-in for DOTween's Tweener (DG.Tweening): a tween of one value from its start to an end value.
using System;

namespace DG.Tweening
{
    public partial class Tweener : Tween
    {
        private readonly Action _startup;
        private readonly Action<float> _apply;

        /// <param name="startup">Reads the start value when the tween first runs.</param>
        /// <param name="apply">Sets the value at a fraction of the way (0 start, 1 end).</param>
        internal Tweener(object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            _startup = startup;
            _apply = apply;
        }

        /// <summary>A tween of the value read by getter and written by setter, from its start to end.</summary>
        internal static Tweener Create<T>(object target, Core.DOGetter<T> getter, Core.DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            return new Tweener(target, duration, () => start = getter(), f => setter(f >= 1f ? end : lerp(start, end, f)));
        }

        internal override void Startup()
        {
            if (_startup != null)
            {
                _startup();
            }
        }

        internal override void ApplyProgress(float fraction)
        {
            if (_apply != null)
            {
                _apply(fraction);
            }
        }
    }
}
