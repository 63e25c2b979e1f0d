// Stand-in for HonorFore's AorUIDragMoveTrigger (HonorFore.GUI.AorUI.Core): moves a camera by drags on its UI object.
using UnityEngine;

namespace HonorFore.GUI.AorUI.Core
{
    public partial class AorUIDragMoveTrigger : MonoBehaviour
    {
    }
}
