// Stand-in for Unity's IEndDragHandler (UnityEngine.EventSystems): a component that implements it is called
// for that UI event.
namespace UnityEngine.EventSystems
{
    public partial interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
