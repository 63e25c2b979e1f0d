// Stand-in for Unity's IDropHandler (UnityEngine.EventSystems): a component that implements it is called
// for that UI event.
namespace UnityEngine.EventSystems
{
    public partial interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }
}
