// Stand-in for HonorFore's AorUIEventController (HonorFore.GUI.AorUI.Core): sorts the pointer input on a UI object into taps, drags and pinches for its triggers.
using UnityEngine;

namespace HonorFore.GUI.AorUI.Core
{
    public partial class AorUIEventController : MonoBehaviour
    {
    }
}
