// Stand-in for Unity's IPointerClickHandler (UnityEngine.EventSystems): a component that implements it is called
// for that UI event.
namespace UnityEngine.EventSystems
{
    public partial interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
