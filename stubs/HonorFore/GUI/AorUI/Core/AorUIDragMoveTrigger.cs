// Stand-in for HonorFore's AorUIDragMoveTrigger (HonorFore.GUI.AorUI.Core): moves a camera by drags on
// its UI object, kept inside a bound, with an easing after the drag.
using HonorCore.Misc;
using UnityEngine;
using UnityEngine.EventSystems;

namespace HonorFore.GUI.AorUI.Core
{
    public partial class AorUIDragMoveTrigger : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MoveType
        {
            /// <summary>Along the camera's horizontal plane.</summary>
            Horizontal,
            /// <summary>Along a plane at the camera's distance.</summary>
            DragPlane
        }

        public enum MoveCoordType
        {
            World
        }

        private Transform _target;
        private float _speed;
        private Vector3 _axisScale;
        private MoveType _moveType;
        private CallbackObj<Vector3> _bound;
        private CallBack _dragCall;
        private CallBack _moveTweenEnd;
        private bool _moveTween = true;

        /// <summary>Share of the drag applied (follows the zoom).</summary>
        public float dragScale = 1f;

        /// <summary>Called when a drag begins.</summary>
        public CallBack mBeginStartDragCall;

        /// <summary>While it answers true, drags do nothing.</summary>
        public CallbackBool mEnableDragFunc;

        /// <param name="target">What is moved (the camera's when null).</param>
        public void Init(Camera camera, float speed, float scale, bool invert, float zDistance, MoveType moveType, MoveCoordType coordType, Vector3 axisScale, Transform target)
        {
            _speed = invert ? -speed : speed;
            dragScale = scale;
            _moveType = moveType;
            _axisScale = axisScale;
            _target = target != null ? target : (camera != null ? camera.transform : null);
        }

        /// <summary>Each new position is passed through the bound, which gives back the one to use.</summary>
        public void SetBound(CallbackObj<Vector3> bound)
        {
            _bound = bound;
        }

        public void SetMoveTween(float momentum, float strength, Transform tweenRoot, CallBack onMoveEnd)
        {
            _moveTweenEnd = onMoveEnd;
        }

        /// <summary>Eases on after a drag or stops at once.</summary>
        public void SetMoveTweenState(bool state)
        {
            _moveTween = state;
        }

        public void SetDragCall(CallBack dragCall)
        {
            _dragCall = dragCall;
        }

        /// <summary>Moves by a screen distance in pixels.</summary>
        public void CameraMoveByPixel(Vector3 delta)
        {
            if (_target == null)
            {
                return;
            }
            Vector3 move = new Vector3(delta.x * _axisScale.x, 0f, delta.y * _axisScale.z) * (_speed * dragScale / Mathf.Max(1f, Screen.height));
            if (_moveType == MoveType.DragPlane)
            {
                move = new Vector3(move.x, move.z, 0f);
            }
            Vector3 position = _target.position - move;
            object bounded = _bound != null ? _bound(position) : position;
            _target.position = bounded is Vector3 ? (Vector3)bounded : position;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (mBeginStartDragCall != null && CanDrag())
            {
                mBeginStartDragCall();
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!CanDrag())
            {
                return;
            }
            CameraMoveByPixel(eventData.delta);
            if (_dragCall != null)
            {
                _dragCall();
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_moveTween && _moveTweenEnd != null)
            {
                _moveTweenEnd();
            }
        }

        private bool CanDrag()
        {
            return enabled && !(mEnableDragFunc != null && mEnableDragFunc());
        }
    }
}
