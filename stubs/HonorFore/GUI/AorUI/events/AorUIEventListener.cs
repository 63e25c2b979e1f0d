// Stand-in for HonorFore's AorUIEventListener (HonorFore.GUI.AorUI.events): passes the pointer's
// click, down, up and drag on its object to listeners, each kind while its switch is on.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace HonorFore.GUI.AorUI.events
{
    public partial class AorUIEventListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        /// <summary>An event with the object and the pointer's data.</summary>
        public partial class AorUIEventListenerEvent : UnityEvent<GameObject, PointerEventData>
        {
        }

        public bool Click = true;
        public bool Down = true;
        public bool Up = true;
        public bool Drag = true;
        /// <summary>A press held long also counts as a click.</summary>
        public bool LongPress;

        public AorUIEventListenerEvent onEventClick = new AorUIEventListenerEvent();
        public AorUIEventListenerEvent onEventDown = new AorUIEventListenerEvent();
        public AorUIEventListenerEvent onEventUp = new AorUIEventListenerEvent();
        public AorUIEventListenerEvent onEventDrag = new AorUIEventListenerEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            Raise(Click, onEventClick, eventData);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            Raise(Down, onEventDown, eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Raise(Up, onEventUp, eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Raise(Drag, onEventDrag, eventData);
        }

        private void Raise(bool on, AorUIEventListenerEvent e, PointerEventData eventData)
        {
            if (on && enabled && e != null)
            {
                e.Invoke(gameObject, eventData);
            }
        }
    }
}
