// Stand-in for Unity's IBeginDragHandler (UnityEngine.EventSystems): a component that implements it is called
// for that UI event.
namespace UnityEngine.EventSystems
{
    public partial interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }
}
