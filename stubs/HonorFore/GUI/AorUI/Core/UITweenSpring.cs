// Stand-in for HonorFore's UITweenSpring (HonorFore.GUI.AorUI.Core): moves its object to a target position with spring-like easing.
using UnityEngine;

namespace HonorFore.GUI.AorUI.Core
{
    public partial class UITweenSpring : MonoBehaviour
    {
    }
}
