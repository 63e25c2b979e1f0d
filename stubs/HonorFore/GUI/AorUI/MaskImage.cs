// Stand-in for HonorFore's MaskImage (HonorFore.GUI.AorUI): the cover behind a window that blocks
// clicks on what lies under it (while enabled); nothing is drawn.
using UnityEngine;

namespace HonorFore.GUI.AorUI
{
    public partial class MaskImage : MonoBehaviour
    {
    }
}
