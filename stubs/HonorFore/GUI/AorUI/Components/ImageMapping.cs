// Stand-in for HonorFore's ImageMapping (HonorFore.GUI.AorUI.Components): an image picked by key from a set.
using UnityEngine;

namespace HonorFore.GUI.AorUI.Components
{
    public partial class ImageMapping : MonoBehaviour
    {
    }
}
