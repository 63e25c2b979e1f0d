// Stand-in for Unity's AxisEventData (UnityEngine.EventSystems): a move event from keys or a pad.
namespace UnityEngine.EventSystems
{
    public partial class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }
}
