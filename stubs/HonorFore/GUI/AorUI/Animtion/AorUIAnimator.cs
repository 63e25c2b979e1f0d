// Stand-in for HonorFore's AorUIAnimator (HonorFore.GUI.AorUI.Animtion): fades its UI object in and out.
using UnityEngine;

namespace HonorFore.GUI.AorUI.Animtion
{
    public partial class AorUIAnimator : MonoBehaviour
    {
    }
}
