// Stand-in for HonorFore's ImageMapping (HonorFore.GUI.AorUI.Components): an image shown by key from a
// set of pictures; nothing is drawn.
using UnityEngine;

namespace HonorFore.GUI.AorUI.Components
{
    public partial class ImageMapping : MonoBehaviour
    {
    }
}
