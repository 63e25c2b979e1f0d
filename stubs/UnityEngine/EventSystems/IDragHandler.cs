// Stand-in for Unity's IDragHandler (UnityEngine.EventSystems): a component that implements it is called
// for that UI event.
namespace UnityEngine.EventSystems
{
    public partial interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
