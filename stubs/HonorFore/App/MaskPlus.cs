// Stand-in for HonorFore's MaskPlus (HonorFore.App): a UI mask with soft edges over its children;
// nothing is drawn.
using UnityEngine;

namespace HonorFore.App
{
    public partial class MaskPlus : MonoBehaviour
    {
    }
}
