// Stand-in for HonorFore's AorUIPointEnterTrigger (HonorFore.GUI.AorUI.Core): passes taps on its UI object to listeners.
using UnityEngine;

namespace HonorFore.GUI.AorUI.Core
{
    public partial class AorUIPointEnterTrigger : MonoBehaviour
    {
    }
}
