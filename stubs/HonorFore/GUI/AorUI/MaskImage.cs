// Stand-in for HonorFore's MaskImage (HonorFore.GUI.AorUI): the dark cover behind a window that blocks clicks to what is under it.
using UnityEngine;

namespace HonorFore.GUI.AorUI
{
    public partial class MaskImage : MonoBehaviour
    {
    }
}
