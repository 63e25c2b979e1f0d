// Stand-in for HonorFore's AorUIDragScaleTrigger (HonorFore.GUI.AorUI.Core): zooms a camera between a
// smallest and largest value by the scroll wheel (pinches on a touch screen) on its UI object.
using HonorCore.Misc;
using UnityEngine;
using UnityEngine.EventSystems;

namespace HonorFore.GUI.AorUI.Core
{
    public partial class AorUIDragScaleTrigger : MonoBehaviour, IScrollHandler
    {
        /// <summary>How the pinch's size is measured.</summary>
        public enum AorUITriggerScaleType
        {
            /// <summary>By the camera's kind: field of view or orthographic size.</summary>
            Auto,
            /// <summary>By the distance between the fingers.</summary>
            Diagonal
        }

        private Camera _camera;
        private float _min;
        private float _max;
        private float _speed;
        private CallBack<float> _onScale;

        /// <param name="onScale">Called with the new zoom (field of view or orthographic size).</param>
        public void Init(Camera camera, float min, float max, float speed, AorUITriggerScaleType scaleType, CallBack<float> onScale)
        {
            _camera = camera;
            _min = min;
            _max = max;
            _speed = speed;
            _onScale = onScale;
        }

        public void OnScroll(PointerEventData eventData)
        {
            if (enabled)
            {
                Scale(eventData.scrollDelta.y);
            }
        }

        /// <summary>Zooms by the amount (positive: closer), within the limits.</summary>
        private void Scale(float amount)
        {
            if (_camera == null)
            {
                return;
            }
            float value;
            if (_camera.orthographic)
            {
                value = _camera.orthographicSize = Mathf.Clamp(_camera.orthographicSize - amount * _speed, _min, _max);
            }
            else
            {
                value = _camera.fieldOfView = Mathf.Clamp(_camera.fieldOfView - amount * _speed, _min, _max);
            }
            if (_onScale != null)
            {
                _onScale(value);
            }
        }
    }
}
