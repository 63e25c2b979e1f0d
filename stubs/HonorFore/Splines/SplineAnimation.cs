// Stand-in for HonorFore's SplineAnimation (HonorFore.Splines): walks its object along a spline (over a
// time, or at a speed), then calls back with the object.
using System;
using UnityEngine;

namespace HonorFore.Splines
{
    public partial class SplineAnimation : MonoBehaviour
    {
        private Spline _spline;
        private Vector3 _offset;
        private bool _reverse;
        private float _duration;
        private float _time;
        private Action<GameObject> _onEnd;

        public bool IsPlaying { get; private set; }

        /// <param name="value">The time of the walk when valueIsTime, else its speed (units a second).</param>
        /// <param name="runAnimTime">The time of the walker's run animation (nothing is animated here).</param>
        /// <param name="easeCurve">Shapes the walk's progress (the stand-in's curves hold no keys: the walk is even).</param>
        public void Play(Spline spline, SplineWalkerMode mode, Vector3 offsetPos, bool reverse, bool applyDirection, bool lockUpDirection, float value, bool valueIsTime, Action<GameObject> onEnd, float runAnimTime = 0f, AnimationCurve easeCurve = null)
        {
            _spline = spline;
            _offset = offsetPos;
            _reverse = reverse;
            _onEnd = onEnd;
            _time = 0f;
            float length = 0f;
            if (spline != null)
            {
                for (int i = 1; i < spline.points.Length; i++)
                {
                    length += Vector3.Distance(spline.points[i - 1], spline.points[i]);
                }
            }
            _duration = valueIsTime ? value : (value > 0f ? length / value : 0f);
            IsPlaying = true;
        }

        private void Update()
        {
            if (!IsPlaying)
            {
                return;
            }
            _time += Time.deltaTime;
            float t = _duration > 0f ? Mathf.Clamp01(_time / _duration) : 1f;
            if (_spline != null)
            {
                transform.position = _spline.GetPoint(_reverse ? 1f - t : t) + _offset;
            }
            if (t >= 1f)
            {
                IsPlaying = false;
                if (_onEnd != null)
                {
                    _onEnd(gameObject);
                }
            }
        }
    }
}
