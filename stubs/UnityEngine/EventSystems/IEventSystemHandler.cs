// Stand-in for Unity's IEventSystemHandler (UnityEngine.EventSystems): the base of the UI event
// handler interfaces.
namespace UnityEngine.EventSystems
{
    public partial interface IEventSystemHandler
    {
    }
}
