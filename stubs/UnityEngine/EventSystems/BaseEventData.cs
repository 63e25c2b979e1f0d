// Stand-in for Unity's BaseEventData (UnityEngine.EventSystems): an event sent to UI handlers.
namespace UnityEngine.EventSystems
{
    public partial class BaseEventData
    {
        private readonly EventSystem m_EventSystem;
        private bool m_Used;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }

        /// <summary>Marks the event handled.</summary>
        public void Use()
        {
            m_Used = true;
        }
    }
}
