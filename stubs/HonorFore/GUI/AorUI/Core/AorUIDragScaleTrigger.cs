// Stand-in for HonorFore's AorUIDragScaleTrigger (HonorFore.GUI.AorUI.Core): zooms a camera by pinches on its UI object.
using UnityEngine;

namespace HonorFore.GUI.AorUI.Core
{
    public partial class AorUIDragScaleTrigger : MonoBehaviour
    {
    }
}
