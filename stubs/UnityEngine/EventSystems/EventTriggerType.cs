// Stand-in for Unity's EventTriggerType (UnityEngine.EventSystems): the events an EventTrigger handles.
namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
        Drag = 5,
        Drop = 6,
        Scroll = 7,
        BeginDrag = 13,
        EndDrag = 14
    }
}
