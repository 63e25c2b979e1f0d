// Stand-in for Unity's GraphicRaycaster (UnityEngine.UI): finds the UI under the pointer; there is
// no pointer here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public partial class GraphicRaycaster : UIBehaviour
    {
    }
}
