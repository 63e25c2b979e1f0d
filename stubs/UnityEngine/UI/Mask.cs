// Stand-in for Unity's Mask (UnityEngine.UI): clips its children to its graphic; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public partial class Mask : UIBehaviour
    {
    }
}
