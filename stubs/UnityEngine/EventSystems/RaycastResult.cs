// Stand-in for Unity's RaycastResult (UnityEngine.EventSystems): what a UI ray hit.
namespace UnityEngine.EventSystems
{
    public partial struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
