// Stand-in for HonorFore's UITweenSpring (HonorFore.GUI.AorUI.Core): after a drag, goes on moving by
// the drag's momentum, slowing by its strength, and reports each step.
using HonorCore.Misc;
using UnityEngine;

namespace HonorFore.GUI.AorUI.Core
{
    public partial class UITweenSpring : MonoBehaviour
    {
        private Vector3 _momentum;

        /// <summary>Share of each drag kept as momentum.</summary>
        public float momentumAmount = 1f;

        /// <summary>How fast the momentum dies out.</summary>
        public float strength = 1f;

        /// <summary>Each step is passed to OnCallBack instead of moving the object.</summary>
        public bool IsUseCallBack;

        public CallBack<Vector3> OnCallBack;

        /// <summary>Called when the momentum has died out.</summary>
        public CallBack OnMoveEndBack;

        /// <summary>Adds the drag to the momentum.</summary>
        public void LerpMomentum(Vector2 delta)
        {
            _momentum = Vector3.Lerp(_momentum, new Vector3(delta.x, delta.y, 0f) * momentumAmount, 0.5f);
            enabled = true;
        }

        private void Update()
        {
            if (_momentum == Vector3.zero)
            {
                return;
            }
            Vector3 step = _momentum * Mathf.Min(1f, Time.deltaTime * strength);
            _momentum -= step;
            if (_momentum.magnitude < 0.01f)
            {
                _momentum = Vector3.zero;
            }
            if (IsUseCallBack)
            {
                if (OnCallBack != null)
                {
                    OnCallBack(step);
                }
            }
            else
            {
                transform.localPosition += step;
            }
            if (_momentum == Vector3.zero && OnMoveEndBack != null)
            {
                OnMoveEndBack();
            }
        }
    }
}
