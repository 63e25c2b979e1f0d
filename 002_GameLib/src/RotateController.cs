/*
 * Turns a model about its local Y axis while the user drags across this object. Inite assigns the
 * model and, when rotation is on, reuses or adds an AorUIEventListener and rebinds its down, drag
 * and click listeners. The down event records the pointer position, each drag converts the
 * horizontal movement since the last event into yaw, and a click runs an optional callback.
 */
using HonorFore.App;
using HonorFore.GUI.AorUI.events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using HonorCore;
using HonorCore.Misc;


namespace GameLib
{
    public class RotateController : MonoSwitch
    {
        private Transform m_Transform;
        [SerializeField] protected bool m_RotateModel = true;
        [SerializeField] protected Transform m_Model;
        [SerializeField] protected float m_rotateSpeed = 10f;
        protected HonorFore.GUI.AorUI.events.AorUIEventListener m_AorUIEventListener;
        private Vector2 m_lastPosition = Vector2.zero;
        private CallBack _callBack;


        protected void Awake()
        {
            m_Transform = transform;
        }

        /// <summary>
        /// With rotation off or no model, only the drag listeners are removed from a listener
        /// already found earlier; the down and click handlers stay bound.
        /// </summary>
        public void Inite(Transform model, bool rotate, CallBack call = null)
        {
            m_Model = model;
            m_RotateModel = rotate;
            _callBack = call;
            if (m_RotateModel && null != m_Model)
            {
                m_AorUIEventListener = GetComponent<AorUIEventListener>();
                if (null == m_AorUIEventListener)
                {
                    m_AorUIEventListener = gameObject.AddComponent<AorUIEventListener>();
                }
                m_AorUIEventListener.Down = true;
                m_AorUIEventListener.Drag = true;
                m_AorUIEventListener.onEventDrag.RemoveAllListeners();
                m_AorUIEventListener.onEventDrag.AddListener(_OnEventDrag);
                m_AorUIEventListener.onEventDown.RemoveAllListeners();
                m_AorUIEventListener.onEventDown.AddListener(_OnEventDown);
                m_AorUIEventListener.onEventClick.RemoveAllListeners();
                m_AorUIEventListener.onEventClick.AddListener(_OnEventClick);
            }
            else if (null != m_AorUIEventListener)
            {
                m_AorUIEventListener.onEventDrag.RemoveAllListeners();
            }
        }

        public void ResetQuaternion()
        {
            if (null != m_Model)
            {
                // Zeroes the rotation on all axes, not only the yaw set by dragging.
                m_Model.localRotation = Quaternion.Euler(Vector3.zero);
            }
        }

        private void _OnEventClick(GameObject go, PointerEventData pd)
        {
            if (_callBack!=null)
                _callBack();
        }

        private void _OnEventDown(GameObject go, PointerEventData pd)
        {
            m_lastPosition = pd.position;
        }

        private void _OnEventDrag(GameObject go, PointerEventData pd)
        {
            // Dragging right lowers the yaw; for example, a 20 pixel move with a deltaTime of 0.02
            // and a speed of 10 turns the model by 4 degrees.
            Vector3 euler = m_Model.localRotation.eulerAngles;
            euler.y -= (pd.position.x - m_lastPosition.x) * Time.deltaTime * m_rotateSpeed;
            m_Model.localRotation = Quaternion.Euler(euler);
            // Storing the position makes each drag apply only the movement since the previous
            // event.
            m_lastPosition = pd.position;
        }
    }
}
